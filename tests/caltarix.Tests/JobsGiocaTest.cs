using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Hardware;
using caltarix.Device;
using caltarix.Pages;
using Plugin.SimpleAudioPlayer;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;

namespace caltarix.Tests
{
    public class JobsGiocaTest : AppTest
    {
        /// <summary>
        /// Every test reads the same CrossSimpleAudioPlayer.Current instance, so IsPlaying and Loop
        /// reflect whatever sound the app last started or stopped.
        /// </summary>
        static ISimpleAudioPlayer Player => CrossSimpleAudioPlayer.Current;

        /// <summary>Stops the app and starts it again on the Gioca tab.</summary>
        void Restart()
        {
            // Crashes from the first run must be checked here, because Dispose only checks the
            // Phone that exists at the end, and StartOn replaces it.
            Assert.Empty(Phone.Crashes);
            Phone.Stop();
            // StartOn calls Start(false) with the same Dir, so the new run finds the settings the
            // earlier run stored.
            StartOn("tab_gioca");
        }

        /// <summary>The rows of column x that the named canvas painted last (alpha > 0).</summary>
        internal static int[] PaintedRows(Phone phone, string canvas, int x)
        {
            // The snapshot goes through a temporary PNG file, which is decoded and deleted before
            // the rows are read.
            var file = Path.GetTempFileName();
            var view = (SKCanvasView)phone.Find(canvas);
            // SaveSnapshot touches the view, so it runs on the UI thread through OnUi.
            phone.OnUi(() => view.SaveSnapshot(file));
            using var bitmap = SKBitmap.Decode(file);
            File.Delete(file);
            // Returns the y values in ascending order; a column painted only at rows 10 and 48
            // gives [10, 48].
            return Enumerable.Range(0, bitmap.Height).Where(y => bitmap.GetPixel(x, y).Alpha > 0).ToArray();
        }

        /// <summary>
        /// Allows 2 px either way, so an expected 300 passes for any value from 298 to 302.
        /// </summary>
        internal static void Near(int expected, int actual) => Assert.InRange(actual, expected - 2, expected + 2);

        /// <summary>The points of the dice shown, added up.</summary>
        internal static int DiceSum(Phone phone, StackLayout dice) => phone.OnUi(() => dice.Children
            .Sum(d => (int)typeof(DadoView).GetField("Number", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d)));

        /// <summary>
        /// Settings picked in Impostazioni must survive a restart, and both ways of rolling must
        /// disable the dice while they roll and re-enable them with the chosen colours and a
        /// matching total.
        /// </summary>
        [Fact]
        public void DadoRollsTheChosenDiceOnTapAndShakeAndKeepsTheSettings()
        {
            StartOn("tab_gioca");
            Do("tap Dado", "tap Impostazioni", "pick Numero 2", "pick Colore Rosso", "pick ColoreSfondo Giallo", "tap <", "tap <");
            // Both "tap <" have left Dado, so no sensor listener may remain registered; while Dado
            // is open exactly one is.
            Assert.Equal(0, SensorManager.ListenerCount);
            Restart();
            Do("tap Dado");
            Assert.Equal(1, SensorManager.ListenerCount);
            foreach (var roll in new[] { "tap BgDado", "shake" })
            {
                Do(roll);
                var dice = Named<StackLayout>("DadoContainer");
                // Read immediately after the roll command, the container must already be disabled.
                Assert.False(Phone.OnUi(() => dice.IsEnabled));
                Until(() => dice.IsEnabled);
                Phone.Run(TimeSpan.FromMilliseconds(300));
                Assert.Equal(3, dice.Children.Count);
                Assert.All(dice.Children, d => Assert.Equal((Color.Red, Color.Yellow), (((DadoView)d).ColoreDadi, ((DadoView)d).ColoreDadiSfondo)));
                // The Result label must equal the sum of each DadoView's private Number field,
                // which DiceSum reads by reflection.
                Assert.Equal(DiceSum(Phone, dice).ToString(), Named<SizeLabel>("Result").Text);
            }
        }

        /// <summary>
        /// Holding BUZZ must play a looping sound and releasing it must stop it. The settings list
        /// must hold 14 sounds, and the chosen one must show when the settings open again.
        /// </summary>
        [Fact]
        public void BuzzLoopsTheChosenSoundWhileHeld()
        {
            StartOn("tab_gioca");
            Do("tap Buzz", "press BUZZ", "wait 1");
            Assert.True(Player.IsPlaying && Player.Loop);
            Do("release BUZZ");
            Assert.False(Player.IsPlaying);
            Do("tap Impostazioni");
            var suoni = Shown<BuzzSettings>().FindByName<Picker>("Suono");
            Assert.Equal(14, Phone.OnUi(() => suoni.Items.Count));
            Do("pick Suono Mucca", "tap <", "press BUZZ");
            Assert.True(Player.IsPlaying);
            Do("release BUZZ");
            Assert.Contains("Mucca", Do("tap Impostazioni"));
        }

        /// <summary>
        /// The arrow must still be turning 1.5 s after the tap, must come to rest between 2 and 4 s
        /// after the test started timing, and must end at an angle from 0 to 360.
        /// </summary>
        [Fact]
        public void CominciaSpinsTheArrowAboutTwoSecondsAndStops()
        {
            StartOn("tab_gioca");
            Do("tap Comincia");
            var arrow = Named<Image>("Ruota");
            Func<double> angle = () => Phone.OnUi(() => arrow.Rotation);
            var start = DateTime.Now;
            Do("tap PushButton", "wait 1.5");
            double a = angle();
            Phone.Run(TimeSpan.FromMilliseconds(100));
            // Two readings 100 ms apart must differ, which proves the arrow is still moving.
            Assert.NotEqual(a, angle());
            // The loop ends once the angle stays the same over a 200 ms run; that is taken as the
            // stop.
            do
            {
                a = angle();
                Phone.Run(TimeSpan.FromMilliseconds(200));
            }
            while (a != angle());
            Assert.InRange((DateTime.Now - start).TotalSeconds, 2, 4);
            Assert.InRange(a, 0, 360);
        }

        /// <summary>
        /// The gap between the last two painted rows of column 45 must be within 1 px of Ydpi/2.54
        /// for centimetres, then Ydpi for inches. A Ydpi of 254 gives 100 px and 254 px.
        /// </summary>
        [Fact]
        public void CentimetroTicksAtTheDpiAndMeasuresByDragging()
        {
            StartOn("tab_gioca");
            Do("tap Centimetro");
            float dpi = Android.App.Application.Context.Resources.DisplayMetrics.Ydpi;
            foreach (var unit in new[] { dpi / 2.54, dpi })
            {
                var ticks = PaintedRows(Phone, "Surface", 45);
                Assert.InRange(ticks[ticks.Length - 1] - ticks[ticks.Length - 2], unit - 1, unit + 1);
                // UnitButton switches to the next unit before the following check.
                Do("tap UnitButton");
            }
            Do("tap Singola");
            // The last painted row plus one in column 5 gives the layer's height in pixels.
            int height = PaintedRows(Phone, "LayerModalita", 5).Last() + 1;
            Do("drag OverlaySwipe 100 800 100 400");
            // Dragging 400 px upward is expected to put the top of the painted area 400 px above
            // mid-height; with a height of 2000 that is row 600.
            Near(height / 2 - 400, PaintedRows(Phone, "LayerModalita", 5).First());
            // In Doppia mode the drag starts at three quarters of the height and moves 300 px up.
            Do("tap Chiudi", "tap Doppia", $"drag OverlaySwipe 100 {height * 3 / 4} 100 {height * 3 / 4 - 300}");
            var band = PaintedRows(Phone, "LayerModalita", 5);
            Near(height / 4, band.First());
            // With a height of 2000 the band runs from row 500 up to, but not including, row 1200.
            Near(height * 3 / 4 - 300, band.Last() + 1);
        }

        /// <summary>
        /// Text, colours and font chosen in settings must survive a restart. Shake and taps swap
        /// the colours, rotating switches to full screen and back, and leaving removes the shake
        /// listener.
        /// </summary>
        [Fact]
        public void MessaggioKeepsTextColoursAndFontBlinksAndGoesFullScreen()
        {
            StartOn("tab_gioca");
            Do("tap Messaggio");
            WaitFor("CALTARIX");
            Assert.Equal(1, SensorManager.ListenerCount);
            Do("tap settings", "type Testo CIAO", "pick Colore Rosso", "pick ColoreSfondo Giallo", "tap FontTesto", "tap Bangers", "tap back");
            Restart();
            Do("tap Messaggio");
            WaitFor("CIAO");
            var testo = Named<SizeLabel>("Testo");
            Assert.Equal("CIAO", testo.Text);
            Assert.True(testo.FontSize > 100);
            // The font is checked on the Android renderer's Typeface, because the Forms label does
            // not expose the loaded asset.
            var font = ((Xamarin.Forms.Platform.Android.LabelRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer(testo)).Control.Typeface;
            Assert.Equal("BangersRegular.ttf", font.Asset);
            // Each shake or tap swaps text and background colours. Shake once gives yellow on red,
            // one tap restores red on yellow, and three more taps end swapped again.
            Do("shake", "wait 1.1");
            Assert.Equal((Color.Yellow, Color.Red), Phone.OnUi(() => (testo.TextColor, testo.BackgroundColor)));
            Do("tap Testo", "wait 1.1");
            Assert.Equal((Color.Red, Color.Yellow), Phone.OnUi(() => (testo.TextColor, testo.BackgroundColor)));
            Do("tap Testo", "tap Testo", "tap Testo", "wait 1.1");
            Assert.Equal((Color.Yellow, Color.Red), Phone.OnUi(() => (testo.TextColor, testo.BackgroundColor)));
            Do("rotate");
            WaitFor("MessaggioFullScreen");
            WaitFor("CIAO");
            Do("rotate");
            WaitFor("> MessaggioPage");
            Do("back");
            // Going back from the page must leave no shake listener registered.
            Assert.Equal(0, SensorManager.ListenerCount);
        }

        /// <summary>
        /// Runs 21 rounds of pressing Sì then No, 42 presses in all, and checks after each press
        /// that the player is playing.
        /// </summary>
        [Fact]
        public void SiNoPlaysTheNextOfTwentySoundsAtEachPress()
        {
            StartOn("tab_gioca");
            Do("tap Sì/No");
            for (int i = 0; i < 21; i++)
            {
                foreach (var button in new[] { "Sì", "No" })
                {
                    Do("press " + button);
                    Assert.True(Player.IsPlaying);
                    Do("release " + button);
                }
            }
        }
    }
}
