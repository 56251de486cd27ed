/*
 * Acts as a menu page whose entries each open another page and, on Android only, report a screen
 * view to Google Analytics under a label starting with "Guarda". Most handlers build an
 * AdvContentPage for a fixed address and present it modally. Info and Preferiti instead push their
 * page onto the navigation stack. The handlers share no state: every call builds a new page, and
 * nothing guards against repeated taps, so a quick double tap pushes two pages. OnAppearing
 * reports the page's own view whenever it becomes visible, including after a page pushed on top of
 * it is popped.
 */
using System;

using Plugin.GoogleAnalytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuardaPage : ContentPage
    {
        public static string PLAYLIST_SFIDE = "PLgV0ZABrg4jm4w47uqWI39ip7-t6q91f2";
        public static string PLAYLIST_CREATIVI = "PLgV0ZABrg4jmdHhZfBJ_ssMNrvaeylwzX";
        public static string PLAYLIST_FIGURE = "PLgV0ZABrg4jlIrqCJF6aa3Lkbgxq5i6xK";
        public static string PLAYLIST_TECNOLOGICI = "PLgV0ZABrg4jmOBjw2JInDLmIVnl3BFeer";
        public static string PLAYLIST_TUTTI = "UU-fqetpMe8rFuBeQ4bpl3Jw";
        public static string PLAYLIST_RICETTE = "PLgV0ZABrg4jlpUVrx2AmGUYRLzM1d8JQR";

        /// <summary>
        /// InitializeComponent must run first so the XAML-defined controls and their event wiring
        /// to the handlers below exist. The navigation bar is then hidden for this page only.
        /// </summary>
        public GuardaPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Pushes an InfoPage for the Guarda section onto the navigation stack, so back navigation
        /// returns here. PushAsync is not awaited, so the analytics view is sent while the page
        /// transition may still be running.
        /// </summary>
        void Info(object sender, System.EventArgs e)
        {
            InfoPage infoPage = new InfoPage(Sezione.Guarda);

            Navigation.PushAsync(infoPage);

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Guarda - Info");
            }
        }

        /// <summary>
        /// Shared pattern of the playlist handlers below: build an AdvContentPage from a fixed
        /// address, present it modally without awaiting, then record a view only when the platform
        /// is Android. Other platforms send nothing, so analytics counts cover Android users alone.
        /// </summary>
        void Sfide(object sender, System.EventArgs e)
        {
            // The address is parsed here on every tap, so a malformed literal would throw before
            // any navigation happens.
            AdvContentPage contentPage = new AdvContentPage(new Uri("https://links.example/PlaylistSfide"), true);

            Navigation.PushModalAsync(contentPage);

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Guarda - Sfide");
            }
        }

        void Creativi(object sender, System.EventArgs e)
        {
            AdvContentPage contentPage = new AdvContentPage(new Uri("https://links.example/PlaylistCreativi"), true);

            Navigation.PushModalAsync(contentPage);

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Guarda - Creativi");
            }
        }

        void Figure(object sender, System.EventArgs e)
        {
            AdvContentPage contentPage = new AdvContentPage(new Uri("https://links.example/PlaylistFigure"), true);

            Navigation.PushModalAsync(contentPage);

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Guarda - Figure");
            }
        }

        void Tech(object sender, System.EventArgs e)
        {
            AdvContentPage contentPage = new AdvContentPage(new Uri("https://links.example/PlaylistCacce"), true);

            Navigation.PushModalAsync(contentPage);

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Guarda - Tecnologici");
            }
        }

        void Tutti(object sender, System.EventArgs e)
        {
            AdvContentPage contentPage = new AdvContentPage(new Uri("https://links.example/TuttiVideo"), true);

            Navigation.PushModalAsync(contentPage);

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Guarda - Tutti");
            }
        }
        void Feste(object sender, System.EventArgs e)
        {
            AdvContentPage contentPage = new AdvContentPage(new Uri("https://links.example/Feste"), true);

            Navigation.PushModalAsync(contentPage);

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Guarda - Feste");
            }
        }
        void Vlog(object sender, System.EventArgs e)
        {
            AdvContentPage contentPage = new AdvContentPage(new Uri("https://links.example/vlog"), true);

            Navigation.PushModalAsync(contentPage);

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Guarda - Vlog");
            }
        }
        void Esperimenti(object sender, System.EventArgs e)
        {
            AdvContentPage contentPage = new AdvContentPage(new Uri("https://links.example/Esperimenti"), true);

            Navigation.PushModalAsync(contentPage);

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Guarda - Esperimenti");
            }
        }
        void Ricetta(object sender, System.EventArgs e)
        {
            AdvContentPage contentPage = new AdvContentPage(new Uri("https://links.example/Ricette"), true);

            Navigation.PushModalAsync(contentPage);

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Guarda - Ricette");
            }
        }
        /// <summary>
        /// Unlike the playlist entries, favourites open a PlaylistPage pushed onto the navigation
        /// stack, not a modal AdvContentPage, so it keeps the stack's back navigation.
        /// </summary>
        void Preferiti(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new PlaylistPage());

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Guarda - Preferiti");
            }
        }
        /// <summary>
        /// base.OnAppearing runs first. The view named just "Guarda" is sent every time the page
        /// appears, so each return to the menu counts as a new view, separate from the per-entry
        /// labels sent by the handlers.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Guarda");
            }
        }
    }
}
