/*
 * Spins the Ruota element when PushButton is tapped and lets it come to rest at a random angle.
 * Run ignores taps while Running is set and starts a one-shot two-second timer whose callback sets
 * Stop. It then awaits RotateElement, which turns full circles until it sees Stop, adds a random
 * partial turn and clears Running. The direction passed to Run is kept in CurrentDirection for
 * RotateElement to read.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.GoogleAnalytics;
using Xamarin.Essentials;

namespace caltarix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CominciaPage : ContentPage
    {
        CancellationToken Token;
        /// <summary>
        /// Stop ends the full-turn loop, and Running blocks new spins until the final partial turn
        /// has finished.
        /// </summary>
        bool Stop = false;
        bool Running = false;
        CominciaDirection CurrentDirection;

        public CominciaPage()
        {
            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (s, e) => {
                await Run(CominciaDirection.CW);
            };
            PushButton.GestureRecognizers.Add(tapGestureRecognizer);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Comincia");
            }
        }

        void Back(System.Object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }

        void Info(System.Object sender, System.EventArgs e)
        {
            var nextPage = new Pages.InfoPage(Sezione.Comincia);
            Navigation.PushAsync(nextPage);
        }

        public async Task Run(CominciaDirection Direction)
        {
            if (Running)
            {
                return;
            }
            Stop = false;
            Running = true;
            CurrentDirection = Direction;
            // FermaGiro returns false, so the timer fires once. Stop is checked only between
            // turns, so spinning ends with the first full turn that completes after two seconds.
            Xamarin.Forms.Device.StartTimer(new TimeSpan(0, 0, 0, 2), FermaGiro);
            await RotateElement(Ruota);
        }

        bool FermaGiro()
        {
            Stop = true;
            return false;
        }

        async Task RotateElement(VisualElement element)
        {
            int Value = 360;
            if (CurrentDirection == CominciaDirection.CCW)
            {
                Value = -360;
            }
            uint TempoGiro = 500;
            while (!Stop)
            {
                // Resetting to 0 before each turn lets RotateTo animate a whole circle each time,
                // rather than target an angle the element is already at.
                await element.RotateTo(0, 0);
                await element.RotateTo(Value, TempoGiro, Easing.Linear);
                await element.RotateTo(0, 0);
            }

            int rnd = new Random().Next(360);
            // Keeps the full-turn speed for the last stretch, e.g. rnd 180 with TempoGiro 500
            // gives 250 ms. Multiplying before dividing keeps integer division from dropping the
            // fraction early.
            uint tempo = (uint)((rnd * TempoGiro) / 360);
            if (CurrentDirection == CominciaDirection.CCW)
            {
                // The angle is negated only after the duration is computed, so the duration stays
                // positive.
                rnd = rnd * -1;
            }

            await element.RotateTo(rnd, tempo, Easing.Linear);
            Running = false;
        }
    }
}
