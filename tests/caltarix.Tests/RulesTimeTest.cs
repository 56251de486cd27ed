/*
 * Tests for the Clessidra duration limit and for the Ruota wheel's exclude and restart behaviour.
 * Screen state is read through named views, and the wheel's appearance through a saved canvas
 * snapshot.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using caltarix.Pages.Gioca.Ruota;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace caltarix.Tests
{
    public class RulesTimeTest : AppTest
    {
        [Fact]
        public void ClessidraUnderFiveSecondsAlertsAndKeepsFive()
        {
            StartOn("tab_gioca");
            // Picking 0 minutes brings the duration under five seconds, which triggers the alert.
            Do("tap Clessidra", "tap ButtonSettings", "pick PickerMinuti 0");
            Assert.Equal("La durata della Clessidra deve essere di almeno 5 secondi", Assert.IsType<AlertArguments>(Phone.PendingAlert).Message);
            Do("answer OK");
            // The restart checks that five seconds was stored, not only shown.
            Phone.Stop();
            StartOn("tab_gioca");
            Do("tap Clessidra", "tap ButtonSettings");
            Assert.Equal(("0", "0", "5"), (Named<Label>("lbOre").Text, Named<Label>("lbMinuti").Text, Named<Label>("lbSecondi").Text));
        }

        [Fact]
        public void RuotaNeverPicksAnExcludedAnswerUntilRicomincia()
        {
            StartOn("tab_gioca");
            // The Sì o no? answer list is chosen in settings with FastSwitch turned on.
            Do("tap Ruota", "tap settings", "toggle FastSwitch", "tap Sì o no?", "tap back");
            var page = Shown<RuotaPage>();
            var esclusi = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                // The first spin has nothing to exclude; each later spin first excludes the
                // previous result, so four results must all differ.
                Do(i > 0 ? "tap Escludi" : "", "tap Gira");
                Until(() => page.FindByName<StackLayout>("Risultato").IsVisible, 5);
                var uscita = page.FindByName<Label>("RisultatoLabel").Text;
                Assert.DoesNotContain(uscita, esclusi);
                esclusi.Add(uscita);
            }
            // After four exclusions the exclude button is hidden.
            Assert.False(page.FindByName<Button>("Escludi").IsVisible);
            Assert.NotEqual(0, Grey());
            // Before Ricomincia the wheel paints excluded answers grey; after it none remain.
            Do("tap Ricomincia");
            Assert.Equal(0, Grey());
        }

        // The pixels of the wheel painted in the excluded answers' grey.
        int Grey()
        {
            // Saves the canvas snapshot to a file and decodes it again. Only pixels exactly equal
            // to opaque (211, 211, 211) are counted, so blended edge pixels are not.
            var file = Path.Combine(Dir, "ruota.png");
            var view = Named<SKCanvasView>("CanvasRuota");
            Phone.OnUi(() => view.SaveSnapshot(file));
            using var bitmap = SKBitmap.Decode(file);
            return bitmap.Pixels.Count(p => p == new SKColor(211, 211, 211));
        }
    }
}
