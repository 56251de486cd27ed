/*
 * Shows a wheel of answers drawn with SkiaSharp and spins it to a random answer. A tap on Gira
 * picks the answer first, from the indices not in Esclusi, and then animates Angolo so that slice
 * stops under the fixed arrow at the top. When the spin ends, the result is shown and can be
 * excluded, which greys that slice for the rest of the session. The paint handler reads the same
 * fields that Gira and the delegate methods change: Risposte, Esclusi, Angolo and Tinte. The
 * chosen wheel comes from the "selected" property, and the settings page changes it through the
 * RuotaDelegate methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using caltarix.Data;
using Plugin.GoogleAnalytics;
using Plugin.SimpleAudioPlayer;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages.Gioca.Ruota
{
    public partial class RuotaPage : ContentPage, RuotaDelegate
    {
        /// <summary>
        /// The wheel on screen; OnAppearing compares it by reference with the stored choice.
        /// </summary>
        RuotaData Ruota;
        List<RuotaItem> Risposte = new List<RuotaItem>();
        List<Color> Tinte;

        // Le risposte escluse in questa sessione di gioco (indici di Risposte)
        HashSet<int> Esclusi = new HashSet<int>();

        ISimpleAudioPlayer Player;

        /// <summary>
        /// Rotation of the wheel in degrees; it only grows, one spin after another, and Gira
        /// reduces it modulo 360 before each new animation.
        /// </summary>
        double Angolo = 0;
        bool Running = false;
        /// <summary>
        /// Index in Risposte of the last answer picked, -1 before the first spin.
        /// </summary>
        int Uscita = -1;

        public RuotaPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // Defaults are written only when absent, so saved choices survive; Gira casts both
            // values to bool and needs them present.
            if (!Application.Current.Properties.ContainsKey("sound"))
            {
                Application.Current.Properties["sound"] = true;
            }

            if (!Application.Current.Properties.ContainsKey("fast"))
            {
                Application.Current.Properties["fast"] = false;
            }

            Application.Current.SavePropertiesAsync();

            LoadSound();

            // This must come after InitializeComponent, because loading sets DomandaLabel and
            // touches Risultato and CanvasRuota.
            CaricaRuota(RuotaSelezionata());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Ruota");
            }

            // La ruota scelta può essere stata cancellata nelle impostazioni
            if (RuotaSelezionata() != Ruota)
            {
                // Reloading clears the exclusions, so it happens only when the wheel actually
                // changed.
                CaricaRuota(RuotaSelezionata());
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            this.AbortAnimation("Gira");
            // The looping sound is stopped here as well, so it does not keep playing after the
            // page leaves.
            Player.Stop();
        }

        RuotaData RuotaSelezionata()
        {
            int i = 0;

            if (Application.Current.Properties.ContainsKey("selected"))
            {
                i = (int)Application.Current.Properties["selected"];
            }

            // A stored index out of range, for example 5 with 3 wheels, falls back to the first
            // wheel.
            if (i < 0 || i >= RuoteApp.Ruote.Count)
            {
                i = 0;
            }

            return RuoteApp.Ruote[i];
        }

        void CaricaRuota(RuotaData r)
        {
            Ruota = r;
            DomandaLabel.Text = r.Domanda;

            // A ColorId that no theme has gives the first theme.
            RuotaColore colore = RuoteApp.Colori.FirstOrDefault(c => c.Id == r.ColorId) ?? RuoteApp.Colori[0];
            Tinte = colore.Tinte;

            ReloadRuota(r.Elements);
        }

        void LoadSound()
        {
            Stream stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("caltarix.Sounds.Ruota.wav");

            Player = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            Player.Load(stream);
            // The sound repeats for the whole spin until the finished callback stops it.
            Player.Loop = true;
        }

        void Back(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        void Info(object sender, EventArgs e)
        {
            InfoPage info = new InfoPage(Sezione.Ruota);
            Navigation.PushAsync(info);
        }

        void Settings(object sender, EventArgs e)
        {
            RuotaSettings settings = new RuotaSettings();
            // The settings page calls back ReloadRuota or SelectRuota on this page.
            settings.Delegate = this;
            Navigation.PushAsync(settings);
        }

        void Gira(object sender, EventArgs e)
        {
            List<int> attive = Enumerable.Range(0, Risposte.Count).Where(i => !Esclusi.Contains(i)).ToList();

            // The Running guard keeps a second tap from starting a spin during the animation.
            if (Running || attive.Count == 0)
            {
                return;
            }

            Running = true;
            Risultato.IsVisible = false;

            Random r = new Random();
            Uscita = attive[r.Next(attive.Count)];

            // Il centro dello spicchio scelto (più un piccolo scarto) finisce sotto la freccia in alto
            float spicchio = 360f / Risposte.Count;
            // Slice i is centred at -90 + (i+0.5)*spicchio plus the rotation, so a rotation of
            // -(i+0.5)*spicchio puts its centre at the top. The jitter stays within ±0.4 of a
            // slice. Example: with 4 answers, Uscita 1 and no jitter, arrivo = -1.5*90 = -135.
            double arrivo = -(Uscita + 0.5 + (r.NextDouble() - 0.5) * 0.8) * spicchio;
            // This is the forward distance in [0, 360); the double modulo handles negatives. From
            // Angolo 0 to -135: -135 % 360 = -135, then +360 = 225, then % 360 = 225.
            double delta = ((arrivo - Angolo) % 360 + 360) % 360;

            bool fast = (bool)Application.Current.Properties["fast"];
            // Fast mode gives 3 turns in 2 s; otherwise 6 turns in 5 s.
            int giri = fast ? 3 : 6;
            uint durata = fast ? 2000u : 5000u;

            if ((bool)Application.Current.Properties["sound"])
            {
                // Seek(0) restarts the sound from the beginning on each spin.
                Player.Seek(0);
                Player.Play();
            }

            double partenza = Angolo % 360;
            Animation animazione = new Animation(v =>
            {
                Angolo = v;
                CanvasRuota.InvalidateSurface();
            }, partenza, partenza + giri * 360 + delta, Easing.CubicOut);

            // Running is reset before the cancelled check, so an interrupted spin does not block
            // later ones.
            animazione.Commit(this, "Gira", 16, durata, finished: (v, cancelled) =>
            {
                Player.Stop();
                Running = false;

                if (cancelled)
                {
                    return;
                }

                RisultatoLabel.Text = Risposte[Uscita].Title;
                // L'ultima risposta rimasta non si può escludere
                Escludi.IsVisible = attive.Count > 1;
                Risultato.IsVisible = true;
            });
        }

        void EscludiRisposta(object sender, EventArgs e)
        {
            // The slice keeps its place and size on the wheel; Gira only skips it when picking.
            Esclusi.Add(Uscita);
            Risultato.IsVisible = false;
            CanvasRuota.InvalidateSurface();
        }

        void Ricomincia(object sender, EventArgs e)
        {
            Esclusi.Clear();
            Risultato.IsVisible = false;
            CanvasRuota.InvalidateSurface();
        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear();

            // With no answers there is nothing to draw, and this return also avoids dividing by
            // zero for spicchio.
            if (Risposte.Count == 0)
            {
                return;
            }

            // 90% of half the shorter side leaves room for the arrow above the rim.
            float raggio = Math.Min(info.Width, info.Height) / 2f * 0.9f;
            float spicchio = 360f / Risposte.Count;
            SKRect cerchio = new SKRect(-raggio, -raggio, raggio, raggio);

            canvas.Translate(info.Width / 2f, info.Height / 2f);

            // The rotation is saved and restored so the arrow is drawn unrotated.
            canvas.Save();
            canvas.RotateDegrees((float)Angolo);

            for (int i = 0; i < Risposte.Count; i++)
            {
                using (SKPath path = new SKPath())
                using (SKPaint paint = new SKPaint())
                {
                    path.MoveTo(0, 0);
                    // Skia angles run clockwise from the x axis, so slice 0 starts at the top and
                    // the slices follow clockwise.
                    path.ArcTo(cerchio, -90 + i * spicchio, spicchio, false);
                    path.Close();

                    paint.Style = SKPaintStyle.Fill;
                    paint.IsAntialias = true;
                    // The tints repeat in turn: with 6 tints, slice 6 takes tint 0.
                    paint.Color = Esclusi.Contains(i) ? Color.LightGray.ToSKColor() : Tinte[i % Tinte.Count].ToSKColor();
                    canvas.DrawPath(path, paint);

                    paint.Style = SKPaintStyle.Stroke;
                    paint.StrokeWidth = 3;
                    paint.Color = Color.White.ToSKColor();
                    canvas.DrawPath(path, paint);
                }

                using (SKPaint paint = new SKPaint())
                {
                    string testo = Risposte[i].Title ?? "";
                    paint.IsAntialias = true;
                    paint.Color = Esclusi.Contains(i) ? Color.Gray.ToSKColor() : Color.White.ToSKColor();
                    paint.TextAlign = SKTextAlign.Center;
                    paint.TextSize = raggio / 10;

                    float larghezza = paint.MeasureText(testo);
                    if (larghezza > raggio * 0.6f)
                    {
                        // The text shrinks in proportion to fit 0.6 of the radius. For example, a
                        // radius of 300 gives size 30; a width of 240 is over 180, so the size
                        // becomes 30*180/240 = 22.5.
                        paint.TextSize = paint.TextSize * raggio * 0.6f / larghezza;
                    }

                    canvas.Save();
                    // The text lies along the slice's middle radius, centred at 0.6 of the radius;
                    // TextSize/3 roughly centres it on the baseline.
                    canvas.RotateDegrees(-90 + (i + 0.5f) * spicchio);
                    canvas.DrawText(testo, raggio * 0.6f, paint.TextSize / 3, paint);
                    canvas.Restore();
                }
            }

            canvas.Restore();

            // La freccia in alto indica la risposta uscita
            using (SKPath freccia = new SKPath())
            using (SKPaint paint = new SKPaint())
            {
                // The triangle's base sits above the rim and its point reaches raggio/8 inside the
                // rim.
                freccia.MoveTo(-raggio / 12, -raggio - raggio / 12);
                freccia.LineTo(raggio / 12, -raggio - raggio / 12);
                freccia.LineTo(0, -raggio + raggio / 8);
                freccia.Close();

                paint.Style = SKPaintStyle.Fill;
                paint.IsAntialias = true;
                paint.Color = Color.FromHex("2774A0").ToSKColor();
                canvas.DrawPath(freccia, paint);
            }
        }

        #region RuotaDelegate Implementation

        public void ReloadRuota(List<RuotaItem> items)
        {
            Risposte = items;
            // Exclusions are indices into the old list, so they are cleared together with it;
            // Angolo is kept.
            Esclusi.Clear();
            Risultato.IsVisible = false;
            CanvasRuota.InvalidateSurface();
        }

        public void SelectRuota(int index)
        {
            // This loads the wheel straight from the given index, without reading the stored
            // selection.
            CaricaRuota(RuoteApp.Ruote[index]);
        }

        #endregion
    }
}
