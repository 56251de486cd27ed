/*
 * Tests the Gioca tools that run against the clock: hourglass, wheel and tap counter. They use
 * real waits, check elapsed time within ranges and confirm that settings survive a restart.
 * Painted counts the non-transparent pixels of a canvas snapshot. Microphone writes a WAV file
 * whose path goes into CALTARIX_MICROPHONE before the app starts.
 */
using System;
using System.IO;
using System.Linq;
using caltarix.Data;
using caltarix.Pages.Gioca.Ruota;
using Plugin.SimpleAudioPlayer;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;

namespace caltarix.Tests
{
    public class JobsTimeTest : AppTest
    {
        /// <summary>Stops the app and starts it again on the Gioca tab.</summary>
        void Restart()
        {
            Phone.Stop();
            StartOn("tab_gioca");
        }

        /// <summary>How many pixels the named canvas painted last.</summary>
        int Painted(string canvas)
        {
            // Each call overwrites the same snapshot file in Dir.
            var file = Path.Combine(Dir, "canvas.png");
            var view = Named<SKCanvasView>(canvas);
            Phone.OnUi(() => view.SaveSnapshot(file));
            using var bitmap = SKBitmap.Decode(file);
            return bitmap.Pixels.Count(p => p.Alpha > 0);
        }

        /// <summary>3 s of silence at 8 kHz with a loud click every half second from 0.5 s: 5 taps.</summary>
        string Microphone()
        {
            // 24000 samples at 8000 Hz make 3 s.
            var samples = new short[24000];
            for (int i = 0; i < 5 * 40; i++)
                samples[(i / 40 + 1) * 4000 + i % 40] = (short)(i % 2 == 0 ? 30000 : -30000);
            var file = Path.Combine(Dir, "mic.wav");
            using var wav = new BinaryWriter(File.Create(file));
            wav.Write("RIFF"u8);
            // The RIFF size is 36 plus the data bytes: 36 + 48000 = 48036.
            wav.Write(36 + samples.Length * 2);
            wav.Write("WAVEfmt "u8);
            wav.Write(16);
            // PCM format 1 and one channel follow a 16-byte fmt chunk.
            wav.Write((short)1);
            wav.Write((short)1);
            wav.Write(8000);
            // Byte rate 16000 = 8000 samples × 2 bytes, followed by a block align of 2 and 16 bits
            // per sample.
            wav.Write(16000);
            wav.Write((short)2);
            wav.Write((short)16);
            wav.Write("data"u8);
            wav.Write(samples.Length * 2);
            foreach (var sample in samples)
                wav.Write(sample);
            return file;
        }

        /// <summary>
        /// After a 5 s time is set, the hourglass must drain while running, stay put while paused
        /// across sleep and resume, restart from zero with Ricomincia and ring after about 5 s. Its
        /// settings must survive a restart.
        /// </summary>
        [Fact]
        public void ClessidraRunsPausesOnSleepRestartsAndRingsAfterTheKeptDuration()
        {
            StartOn("tab_gioca");
            Do("tap Clessidra", "tap ButtonSettings", "pick PickerSecondi 5", "pick PickerMinuti 0", "pick Suono Mucca", "tap Colori 3", "tap back");
            var state = Named<Label>("ButtonStartLabel");
            var time = Named<Label>("LabelTime");
            // Pixel count of the top sand before starting, compared after 1.5 s of running.
            int sand = Painted("canvasViewFgTop");
            Do("tap Start", "wait 1.5");
            Assert.Equal("Pausa", state.Text);
            Do("pause");
            Assert.Equal("Start", state.Text);
            Assert.True(Painted("canvasViewFgTop") < sand);
            string paused = time.Text;
            Do("resume", "wait 1");
            // Resuming the app must leave the timer paused, so the text is unchanged a second
            // later.
            Assert.Equal(paused, time.Text);
            Do("tap Start", "tap Ricomincia");
            Assert.Equal(("Pausa", "00:00:00"), (state.Text, time.Text));
            var player = CrossSimpleAudioPlayer.Current;
            var start = DateTime.Now;
            Until(() => player.IsPlaying);
            // Timing starts after Ricomincia; 4.9 to 7 s leaves room for the 5 s duration plus
            // stepping delays.
            Assert.InRange((DateTime.Now - start).TotalSeconds, 4.9, 7);
            Assert.Equal(("Start", "00:00:05"), (state.Text, time.Text));
            Restart();
            Do("tap Clessidra", "tap ButtonSettings");
            Assert.Equal(("0", "5", "Mucca"), (Named<Label>("lbMinuti").Text, Named<Label>("lbSecondi").Text, Named<Label>("SuonoValue").Text));
            Assert.Equal(3, ClessidraApp.Colori.Single(c => c.Checked).Id);
        }

        /// <summary>
        /// A new wheel with three answers is built and Lui is opened for editing. The spin must
        /// land on Tu or Lui, and the wheel, its colour and both switches must survive a restart.
        /// Delete mode must remove the custom wheel and leave the three wheels it cannot delete.
        /// </summary>
        [Fact]
        public void RuotaMakesAWheelSpinsItAndKeepsItButNotTheBuiltInOnesDeletable()
        {
            StartOn("tab_gioca");
            Assert.Contains("Cosa facciamo oggi?", Do("tap Ruota"));
            Do("tap settings", "toggle FastSwitch", "toggle SoundSwitch", "tap Crea una ruota", "type Domanda Chi cucina?",
                "tap Aggiungi una risposta", "type Nome Io", "tap <", "tap Aggiungi una risposta", "type Nome Tu", "tap <",
                "tap Aggiungi una risposta", "type Nome Lui", "tap <", "tap ruota_delete", "tap Lui");
            Assert.Equal("Lui", Shown<DomandaRuota>().FindByName<Entry>("Nome").Text);
            Do("tap <", "tap Colori 2", "tap back", "tap Chi cucina?", "tap back", "tap Gira");
            var risultato = Shown<RuotaPage>().FindByName<StackLayout>("Risultato");
            // The spin is given at most 5 s to show the result.
            Until(() => risultato.IsVisible, 5);
            Assert.Contains(Named<Label>("RisultatoLabel").Text, new[] { "Tu", "Lui" });
            Restart();
            Assert.Contains("Chi cucina?", Do("tap Ruota"));
            Assert.Equal(2, RuoteApp.Ruote.Last().ColorId);
            Do("tap settings");
            // Both switches were toggled once, so sound is off and fast is on after the restart.
            Assert.Equal((false, true), (Named<Switch>("SoundSwitch").IsToggled, Named<Switch>("FastSwitch").IsToggled));
            var screen = Do("tap ruota_delete");
            Assert.DoesNotContain("Chi cucina?", screen);
            Assert.DoesNotContain("ruota_delete", screen);
            Assert.Equal(3, RuoteApp.Ruote.Count);
        }

        /// <summary>
        /// The microphone reads the WAV built above. With 10 s chosen, the challenge must end 12.5
        /// to 14.5 s after START, counting the countdown. The five clicks must become the 10 s
        /// record, and the intro must not show again after "Non mostrare più".
        /// </summary>
        [Fact]
        public void BattitempoCountsTheMicrophoneTapsAfterTheCountdownAndKeepsTheRecordPerDuration()
        {
            Environment.SetEnvironmentVariable("CALTARIX_MICROPHONE", Microphone());
            StartOn("tab_gioca");
            Assert.Contains("Non mostrare più", Do("tap Battitempo"));
            Do("tap Check", "tap Ho capito", "tap Gear", "tap 30 secondi", "tap 10 secondi", "tap back", "tap NUOVA SFIDA", "tap START");
            var action = Named<Label>("ActionText");
            Assert.Equal("STOP", action.Text);
            var start = DateTime.Now;
            Until(() => action.Text == "NUOVA SFIDA", 16);
            Assert.InRange((DateTime.Now - start).TotalSeconds, 12.5, 14.5);
            Restart();
            var screen = Do("tap Battitempo");
            Assert.DoesNotContain("Non mostrare più", screen);
            // The 30 s duration has no record yet, so it shows "--".
            Assert.Contains("Record 10s\n5\nRecord 30s\n--\n", screen);
            // A lower count than the record leaves it.
            Phone.OnUi(() => Application.Current.Properties["record_10"] = "9");
            action = Named<Label>("ActionText");
            // The action label's current text is tapped, whatever it reads after the restart.
            Do("tap " + action.Text, "tap START");
            Until(() => action.Text == "NUOVA SFIDA", 16);
            Assert.Equal("9", Phone.OnUi(() => Application.Current.Properties["record_10"]));
            // Opening the gear during the countdown and coming back must leave the label on NUOVA
            // SFIDA.
            Do("tap NUOVA SFIDA", "tap START", "tap Gear", "wait 4", "tap back");
            Assert.Equal("NUOVA SFIDA", action.Text);
        }
    }
}
