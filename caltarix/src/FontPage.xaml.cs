/*
 * Lists selectable fonts and sends the chosen one back to whatever page assigned Delegate. Each
 * tap handler calls Delegate.SetFont with a pair of values and then pops this page off the
 * navigation stack. The first value is the iOS family name. The second is an Android
 * "file.ttf#family" string, which MessaggioPage splits on '#' to get the font file. The handlers
 * share no other state.
 */
using System;
using caltarix.Common;
using Plugin.GoogleAnalytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages
{
    public partial class FontPage : ContentPage
    {
        /// <summary>
        /// Must be assigned before any font is tapped, since every handler calls SetFont on it
        /// without a null check. MessaggioPage implements IMessaggioFont and persists whatever it
        /// receives here.
        /// </summary>
        public IMessaggioFont Delegate;

        public FontPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// The screen view is reported to the analytics tracker only when running on Android; other
        /// platforms just show the page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Messaggio - Font");
            }
        }


        void Back(System.Object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }



        /// <summary>
        /// Example: for Anton the receiver keeps "Anton-Regular" as the iOS family and splits the
        /// second argument on '#' into "AntonRegular.ttf" (the font file) and "Anton-Regular".
        /// SetFont runs before PopAsync, so the previous page already holds the new font when it
        /// reappears.
        /// </summary>
        void Handle_Anton(System.Object sender, System.EventArgs e)
        {
            Delegate.SetFont("Anton-Regular", "AntonRegular.ttf#Anton-Regular");
            Navigation.PopAsync();

        }

        void Handle_Archivo(System.Object sender, System.EventArgs e)
        {
            Delegate.SetFont("ArchivoNarrow-Regular", "ArchivoNarrowRegular.ttf#ArchivoNarrow-Regular");
            Navigation.PopAsync();
        }

        void Handle_Bangers(System.Object sender, System.EventArgs e)
        {
            Delegate.SetFont("Bangers-Regular", "BangersRegular.ttf#Bangers-Regular");
            Navigation.PopAsync();
        }

        void Handle_Creepster(System.Object sender, System.EventArgs e)
        {
            Delegate.SetFont("Creepster-Regular", "CreepsterRegular.ttf#Creepster-Regular");
            Navigation.PopAsync();
        }

        void Handle_Dosis(System.Object sender, System.EventArgs e)
        {
            Delegate.SetFont("Dosis-Regular", "DosisRegular.ttf#Dosis-Regular");
            Navigation.PopAsync();
        }

        void Handle_Fredoka(System.Object sender, System.EventArgs e)
        {
            Delegate.SetFont("FredokaOne-Regular", "FredokaOneRegular.ttf#FredokaOne-Regular");
            Navigation.PopAsync();
        }

        void Handle_Gochi(System.Object sender, System.EventArgs e)
        {
            Delegate.SetFont("GochiHand-Regular", "GochiHandRegular.ttf#GochiHand-Regular");
            Navigation.PopAsync();
        }

        void Handle_Indie(System.Object sender, System.EventArgs e)
        {
            Delegate.SetFont("IndieFlower", "IndieFlower.ttf#IndieFlower");
            Navigation.PopAsync();
        }

        void Handle_Luckiest(System.Object sender, System.EventArgs e)
        {
            Delegate.SetFont("LuckiestGuy-Regular", "LuckiestGuyRegular.ttf#LuckiestGuy-Regular");
            Navigation.PopAsync();
        }

        void Handle_Oxygen(System.Object sender, System.EventArgs e)
        {
            Delegate.SetFont("Oxygen-Regular", "OxygenRegular.ttf#Oxygen-Regular");
            Navigation.PopAsync();
        }

        void Handle_Permanent(System.Object sender, System.EventArgs e)
        {
            Delegate.SetFont("PermanentMarker-Regular", "PermanentMarkerRegular.ttf#PermanentMarker-Regular");
            Navigation.PopAsync();
        }

        void Handle_Poppins(System.Object sender, System.EventArgs e)
        {
            Delegate.SetFont("Poppins-Regular", "PoppinsRegular.ttf#Poppins-Regular");
            Navigation.PopAsync();
        }

        void Handle_Roboto(System.Object sender, System.EventArgs e)
        {
            Delegate.SetFont("Roboto-Regular", "RobotoRegular.ttf#Roboto-Regular");
            Navigation.PopAsync();
        }

        void Handle_Rubik(System.Object sender, System.EventArgs e)
        {
            Delegate.SetFont("Rubik-Regular", "RubikRegular.ttf#Rubik-Regular");
            Navigation.PopAsync();
        }

        /// <summary>
        /// Same pattern as the other handlers. To add a font, pass a matching iOS name and
        /// "file#family" pair, or the receiver's split yields the wrong file name.
        /// </summary>
        void Handle_Sedgwick(System.Object sender, System.EventArgs e)
        {
            Delegate.SetFont("SedgwickAve-Regular", "SedgwickAveRegular.ttf#SedgwickAve-Regular");
            Navigation.PopAsync();
        }
    }
}
