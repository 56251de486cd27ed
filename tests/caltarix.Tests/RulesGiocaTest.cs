/*
 * Tests for the Dado, Messaggio and Centimetro pages reached from tab_gioca. They drive the pages
 * through the test phone's clock, simulated accelerometer readings, taps and drags. `dice` is set
 * by `OpenDado` and then read by `Rolls` and `Finish`, so each dice test opens the page first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Hardware;
using caltarix.Pages;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static caltarix.Tests.JobsGiocaTest;

namespace caltarix.Tests
{
    public class RulesGiocaTest : AppTest
    {
        /// <summary>
        /// The dice container on `DadoPage`; while it is disabled a roll is in progress, which is
        /// how `Rolls` detects that a roll started.
        /// </summary>
        StackLayout dice;

        void OpenDado()
        {
            StartOn("tab_gioca");
            Do("tap Dado");
            dice = Shown<DadoPage>().FindByName<StackLayout>("DadoContainer");
        }

        void Finish()
        {
            // Blocks until the roll ends, then advances the clock another 300 ms so the next
            // reading in a test comes after that gap.
            Until(() => dice.IsEnabled);
            Phone.Run(TimeSpan.FromMilliseconds(300));
        }

        // The accelerometer gives these x values (y 0, z 9.81) at once, after the given time; true when a roll began.
        bool Rolls(int afterMs, params float[] xs)
        {
            // Time passes before the readings, not between them: every x in one call is fed inside
            // the same UI call, with no clock advance in between.
            Phone.Run(TimeSpan.FromMilliseconds(afterMs));
            bool rolled = Phone.OnUi(() =>
            {
                Array.ForEach(xs, x => SensorManager.Feed(x, 0, 9.81f));
                return !dice.IsEnabled;
            });
            // A started roll is waited out here, so callers always continue from a finished,
            // re-enabled page.
            if (rolled)
                Finish();
            return rolled;
        }

        [Fact]
        public void DadoIgnoresTapsAndShakesWhileRollingAndShowsTheSumOfTheDice()
        {
            OpenDado();
            // A resting reading at time zero gives the shake detector its first sample without
            // rolling.
            Rolls(0, 0);
            // The first tap starts a roll and the second lands while it runs, so only one roll
            // should result.
            Do("tap BgDado", "tap BgDado");
            Rolls(300, 100);                    // a shake while the dice roll
            Assert.Equal(2, dice.Children.Count);
            int sum = DiceSum(Phone, dice);
            // Two dice give a total from 1+1 to 6+6.
            Assert.InRange(sum, 2, 12);
            Assert.Equal(sum.ToString(), Named<SizeLabel>("Result").Text);
        }

        [Fact]
        public void DadoShakesOnSpeedOver800After250MsOncePerShake()
        {
            OpenDado();
            Assert.False(Rolls(0, 0));
            Assert.False(Rolls(300, 22, 200));  // 22 in 300 ms is under 800; 200 at once is too soon
            // The 200 came at the same moment as the 22, so it is dropped and this reading is
            // compared with 22, which gives the 60.
            Assert.True(Rolls(300, 82));        // 60 in 300 ms
            Assert.False(Rolls(0, 482));        // still strong: the same shake
            Assert.False(Rolls(300, 482));      // at rest: the shake is over
            // Once the unchanged reading at rest has ended the earlier shake, a 60 step in 300 ms
            // (482 to 542) rolls again.
            Assert.True(Rolls(300, 542));
        }

        [Fact]
        public void MessaggioLoadsEachOfTheFifteenFontsFromTheAssets()
        {
            StartOn("tab_gioca");
            Do("tap Messaggio", "wait 1");
            // The native Android view behind the label, whose `Typeface` reports the asset that
            // was actually loaded.
            var view = ((LabelRenderer)Platform.GetRenderer(Named<SizeLabel>("Testo"))).Control;
            Do("tap settings");
            var assets = new HashSet<string>();
            foreach (var font in "Anton|Archivo Narrow|Bangers|Creepster|Dosis|Fredoka One|Gochi Hand|Indie Flower|Luckiest Guy|Oxygen|Permanent Marker|Poppins|Roboto|Rubik|Sedgwick Ave".Split('|'))
            {
                Do("tap FontTesto", "tap " + font);
                assets.Add(Phone.OnUi(() => view.Typeface.Asset));
            }
            // Fifteen distinct assets means no two font choices resolved to the same file.
            Assert.Equal(15, assets.Count);
        }

        [Fact]
        public void CentimetroDoppiaMovesTheNearerEdgeAndKeepsTheBandOpen()
        {
            StartOn("tab_gioca");
            Do("tap Centimetro", "tap Doppia");
            var layer = Named<SKCanvasView>("LayerModalita");
            int height = Phone.OnUi(() => (int)layer.CanvasSize.Height);
            // With a height of 800 the drag runs from 210 to 790, a length of 580, which equals 3
            // × 800 / 4 − 20.
            Do($"drag OverlaySwipe 100 {height / 4 + 10} 100 {height - 10}");
            var band = PaintedRows(Phone, "LayerModalita", 5);
            // The band's first painted row is expected at that drag length, and its end near three
            // quarters of the height, so a gap of about 20 rows stays open.
            Near(height * 3 / 4 - 20, band.First());
            Near(height * 3 / 4, band.Last() + 1);
        }
    }
}
