/*
 * Rolls NumeroDadi DadoView dice on a tap or a shake and shows the sum of their results. The
 * colours and the dice count are read at construction from text saved through ISaveAndLoad. When
 * nothing is stored, the dice are black on white and there are two of them. DadoSettings receives
 * this page as IDadi and pushes changes back, and each change rebuilds the dice. A roll rebuilds
 * the dice, disables DadoContainer and calls Lancia on each die. Each die reports through
 * IDado.End, which adds to tot, re-enables the container and redraws the total.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.GoogleAnalytics;
using caltarix.Common;

namespace caltarix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DadoPage : ContentPage, ShakeHelper.IShake, IDadi, IDado
    {
        Color ColoreDadi, ColoreDadiSfondo;
        int NumeroDadi = 2;
        /// <summary>
        /// Lets OnAppearing build the dice only the first time the page appears; later changes go
        /// through the IDadi setters.
        /// </summary>
        bool Appeared = false;

        /// <summary>
        /// Sum of the results reported since the last InitDadi, which resets it to 0.
        /// </summary>
        int tot = 0;

        public DadoPage()
        {
            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

            String Colore = DependencyService.Get<ISaveAndLoad>().LoadText(FileHelper.COLORE_DADI);
            // Empty text means nothing was saved. Otherwise the text must be a hex colour that
            // Color.FromHex accepts.
            if (Colore != "")
            {
                ColoreDadi = Color.FromHex(Colore);
            }
            else
            {
                ColoreDadi = Color.Black;
            }
            String ColoreSfondo = DependencyService.Get<ISaveAndLoad>().LoadText(FileHelper.SFONDO_DADI);
            if (ColoreSfondo != "")
            {
                ColoreDadiSfondo = Color.FromHex(ColoreSfondo);
            }
            else
            {
                ColoreDadiSfondo = Color.White;
            }

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // One shared recognizer on the container, the background and the result label, so a
            // tap on any of them rolls.
            tapGestureRecognizer.Tapped += (s, e) => {
                this.Handle_Clicked(this, null);
            };
            DadoContainer.GestureRecognizers.Add(tapGestureRecognizer);
            BgDado.GestureRecognizers.Add(tapGestureRecognizer);
            Result.GestureRecognizers.Add(tapGestureRecognizer);

            String Numdadi = DependencyService.Get<ISaveAndLoad>().LoadText(FileHelper.NUMERO_DADI);
            if (Numdadi != "")
            {
                // The stored text is parsed as a 16-bit integer and widened into NumeroDadi.
                NumeroDadi = Int16.Parse(Numdadi);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Dado");
            }
            if (!Appeared)
            {
                Appeared = true;
                InitDadi();
            }
        }

        void InitDadi()
        {
            tot = 0;
            DadoContainer.Children.Clear();
            // Each die is a square a third of BgDado's current height, e.g. a height of 300 gives
            // dice of 100 by 100.
            var h = BgDado.Height / 3;
            for (int i = 0; i < NumeroDadi; i++)
            {
                var dv = new DadoView(ColoreDadi, ColoreDadiSfondo, this, h, h);
                DadoContainer.Children.Add(dv);
            }
        }

        void Back(System.Object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }

        void Info(System.Object sender, System.EventArgs e)
        {
            var nextPage = new Pages.InfoPage(Sezione.Dado);
            Navigation.PushAsync(nextPage);
        }

        void Settings(System.Object sender, System.EventArgs e)
        {
            var dsp = new DadoSettings(this, ColoreDadi, ColoreDadiSfondo, NumeroDadi);
            Navigation.PushAsync(dsp);
        }

        void Handle_Clicked(object sender, EventArgs e)
        {
            // A disabled container means a roll has not yet been reported, so taps and shakes
            // during it do nothing.
            if (!DadoContainer.IsEnabled)
            {
                return;
            }
            // Rebuilding resets tot and replaces the dice, so each total counts only the current
            // roll.
            InitDadi();
            DadoContainer.IsEnabled = false;
            foreach (View v in DadoContainer.Children)
            {
                var dv = (DadoView)v;
                dv.Lancia();
            }
        }

        // ShakeHelper.IShake methods
        void ShakeHelper.IShake.Shaking()
        {
            if (DadoContainer.IsEnabled)
            {
                Handle_Clicked(null, null);
            }
        }

        // IDadi implementation
        void IDadi.SetNumeroDadi(int n)
        {
            NumeroDadi = n;
            InitDadi();
        }
        void IDadi.SetColoreDadi(Color c)
        {
            ColoreDadi = c;
            InitDadi();
        }
        void IDadi.SetColoreDadiSfondo(Color c)
        {
            ColoreDadiSfondo = c;
            InitDadi();
        }

        // IDado implementation
        void IDado.End(int Number)
        {
            // Runs on the main thread because it touches the UI. The total grows with each die,
            // e.g. reports of 3 and then 5 show 3 and then 8.
            Device.BeginInvokeOnMainThread(() =>
            {
                this.tot += Number;
                DadoContainer.IsEnabled = true;
                SetText(tot.ToString());
            });
        }

        void SetText(String res)
        {
            // Result is hidden while its text is replaced and refitted to TestoContainer's size,
            // then shown again.
            Result.IsVisible = false;
            Device.BeginInvokeOnMainThread(() =>
            {
                Result.Text = res;
                Result.TextFitToContainer((int)TestoContainer.Width, (int)TestoContainer.Height, Orientation.Landscape);
                Result.IsVisible = true;
            });
        }
    }
}
