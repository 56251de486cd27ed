/*
 * A modal gate that asks the user to solve a small addition before an external link is opened.
 * Calcola picks the sum and stores the missing addend in Numero. The ten handlers Adv0 to Adv9
 * each compare their own digit with Numero. A correct answer opens URL and closes the modal. A
 * wrong answer shows an alert and generates a new sum, so Calcola must run in each constructor
 * before any button can be checked.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.FirebasePushNotification;
using caltarix.Common;
using System.Net.Http;
using Newtonsoft.Json;
using FFImageLoading.Forms;
using SkiaSharp;
using System.Timers;
using Plugin.GoogleAnalytics;
using Xamarin.Essentials;

namespace caltarix.Pages
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AdvContentPage : ContentPage
	{
        /// <summary>
        /// Missing addend the user must pick. Calcola keeps it between 1 and 8.
        /// </summary>
        private int Numero;
        /// <summary>
        /// Target opened by Device.OpenUri once the right digit is tapped.
        /// </summary>
        private Uri URL;

        public AdvContentPage (Uri URL)
		{
			InitializeComponent();

            this.URL = URL;
            
            Calcola();
        }

        /// <summary>
        /// Same as the single-argument constructor, but isYoutube swaps the header image after the
        /// puzzle is set up.
        /// </summary>
        public AdvContentPage(Uri URL, Boolean isYoutube)
        {
            InitializeComponent();

            this.URL = URL;

            Calcola();

            if (isYoutube)
            {
                Img.Source = "adv_youtube";
            }
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync(false);
        }

        void Cancel(object sender, EventArgs e)
        {
            Navigation.PopModalAsync(false);
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("ADV - Schermata verifica");
            }
        }

        /// <summary>
        /// count is 1 to 8 and r is 0 to count-1, so Numero = count - r is 1 to count and the label
        /// shows r. Example: count 5 and r 2 give Numero 3 and the label "2 + ? = 5".
        /// </summary>
        void Calcola()
        {
            int count = new Random().Next(8) + 1;
            int r = new Random().Next(count);

            Numero = count - r;

            LabelCalcolo.Text = (count - Numero) + " + ? = " + count;
        }

        void DisplayError()
        {
            // The alert is not awaited, so Calcola replaces the sum while the alert is still
            // showing.
            DisplayAlert("Attenzione", "Numero errato", "Riprova");

            Calcola();
        }

        /// <summary>
        /// Numero is never 0, so this handler always reaches DisplayError.
        /// </summary>
        void Adv0(System.Object sender, System.EventArgs e)
        {
            if (Numero == 0)
            {
                // Opens the link before closing the modal. Cancel is called directly with a null
                // EventArgs, which it does not read.
                Device.OpenUri(URL);
                Cancel(this, null);
            } else
            {
                DisplayError();
            }
        }

        void Adv1(System.Object sender, System.EventArgs e)
        {
            if (Numero == 1)
            {
                Device.OpenUri(URL);
                Cancel(this, null);
            }
            else
            {
                DisplayError();
            }
        }

        void Adv2(System.Object sender, System.EventArgs e)
        {
            if (Numero == 2)
            {
                Device.OpenUri(URL);
                Cancel(this, null);
            }
            else
            {
                DisplayError();
            }
        }

        void Adv3(System.Object sender, System.EventArgs e)
        {
            if (Numero == 3)
            {
                Device.OpenUri(URL);
                Cancel(this, null);
            }
            else
            {
                DisplayError();
            }
        }

        void Adv4(System.Object sender, System.EventArgs e)
        {
            if (Numero == 4)
            {
                Device.OpenUri(URL);
                Cancel(this, null);
            }
            else
            {
                DisplayError();
            }
        }

        void Adv5(System.Object sender, System.EventArgs e)
        {
            if (Numero == 5)
            {
                Device.OpenUri(URL);
                Cancel(this, null);
            }
            else
            {
                DisplayError();
            }
        }

        void Adv6(System.Object sender, System.EventArgs e)
        {
            if (Numero == 6)
            {
                Device.OpenUri(URL);
                Cancel(this, null);
            }
            else
            {
                DisplayError();
            }
        }

        void Adv7(System.Object sender, System.EventArgs e)
        {
            if (Numero == 7)
            {
                Device.OpenUri(URL);
                Cancel(this, null);
            }
            else
            {
                DisplayError();
            }
        }

        void Adv8(System.Object sender, System.EventArgs e)
        {
            if (Numero == 8)
            {
                Device.OpenUri(URL);
                Cancel(this, null);
            }
            else
            {
                DisplayError();
            }
        }

        /// <summary>
        /// Numero never exceeds 8, so this handler always reaches DisplayError.
        /// </summary>
        void Adv9(System.Object sender, System.EventArgs e)
        {
            if (Numero == 9)
            {
                Device.OpenUri(URL);
                Cancel(this, null);
            }
            else
            {
                DisplayError();
            }
        }
    }
}
