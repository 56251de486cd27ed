/*
 * Builds a four-tab page whose bar color and tab titles follow the selected tab: each tab change
 * blanks every title, then gives only a tab at index 0 to 3 its title and color. On appearing it
 * warns when offline and opens a pending video from App.VideoIdNotification on the second tab.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages
{
    public partial class MainPage : TabbedPage
    {
        public MainPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BarTextColor = Color.White;
            BarBackgroundColor = Color.FromRgb(60, 182, 252);
            SelectedTabColor = Color.White;
            UnselectedTabColor = Color.FromRgba(255, 255, 255, 128);
            
            // On Android all four titles are shown at start, but the first tab change blanks them,
            // so "Guarda CALTARIX" never returns.
            if (Device.RuntimePlatform == "Android")
            {
                Children[0].Title = "Home";
                Children[1].Title = "Guarda CALTARIX";
                Children[2].Title = "Gioca";
                Children[3].Title = "Fan";
            }

            this.CurrentPageChanged += (sender, e) =>
            {
                // IndexOf gives -1 for a page not in Children, which falls to the default branch:
                // home blue with every title blank.
                int i = this.Children.IndexOf(this.CurrentPage);
                ResetText();
                switch (i)
                {
                    case 0:
                        CurrentPage.Title = "Home";
                        BarBackgroundColor = Color.FromRgb(60, 182, 252);
                        break;
                    case 1:
                        CurrentPage.Title = "Guarda";
                        BarBackgroundColor = Color.FromRgb(255, 151, 51);
                        break;
                    case 2:
                        CurrentPage.Title = "Gioca";
                        BarBackgroundColor = Color.FromRgb(181, 204, 22);
                        break;
                    case 3:
                        CurrentPage.Title = "Fan";
                        BarBackgroundColor = Color.FromRgb(102, 45, 145);
                        break;
                    default:
                        BarBackgroundColor = Color.FromRgb(60, 182, 252);
                        break;
                }
            };

        }
        /// <summary>
        /// Needs at least four children, or the indexer throws ArgumentOutOfRangeException.
        /// </summary>
        void ResetText()
        {
            Children[0].Title = "";
            Children[1].Title = "";
            Children[2].Title = "";
            Children[3].Title = "";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected) {
                // The alert is not awaited, so the notification check below runs at once.
                DisplayAlert("Attenzione", "Connessione internet assente", "Chiudi");
            }
            // A video a notification opened before the tabs were shown.
            if (App.VideoIdNotification != null)
            {
                // Setting CurrentPage raises CurrentPageChanged, so the orange color and "Guarda"
                // title apply before the push.
                CurrentPage = Children[1];
                CurrentPage.Navigation.PushAsync(new PlaylistDetail(App.VideoIdNotification));
                // Cleared so a later OnAppearing does not push the same video again.
                App.VideoIdNotification = null;
            }
        }
    }
}
