/*
 * Shows fan art in a three-column grid of GalleryCell items fetched page by page, and opens a
 * selected image modally. LoadImages logs in through NetworkManager and fetches page CurrentPage.
 * It places each item at the running column and row and adds a row definition whenever the third
 * column fills. Scrolling to the bottom starts another load unless the activity indicator shows
 * that one is in progress. The first load waits for the first OnAppearing, where the cell height
 * is computed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.GoogleAnalytics;
using caltarix.Common;
using Xamarin.Essentials;

namespace caltarix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GalleryPage : ContentPage, GalleryDelegate
    {
        string NextPageToken;
        int CurrentPage = 1;
        /// <summary>
        /// Next free grid slot. It persists across loads, so a new page continues where the
        /// previous one ended.
        /// </summary>
        int column = 0, row = 0;
        double CellHeight;
        bool Loaded = false;

        public GalleryPage()
        {
            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            ScrollGrid.Scrolled += (sender, e) => {
                OnScrolled();
            };

        }

        void OnScrolled()
        {
            // ScrollY reaching content height minus viewport height means the bottom is in view.
            // The visible indicator serves as a busy flag.
            if (ScrollGrid.ScrollY >= ScrollGrid.ContentSize.Height - ScrollGrid.Height && !ActivityIndicator.IsVisible)
            {
                LoadImages();
            }
        }

        void Back(System.Object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }

        void Info(System.Object sender, System.EventArgs e)
        {
            var nextPage = new Pages.InfoPage(Sezione.Gallery);
            Navigation.PushAsync(nextPage);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Fan - Galleria");
            }

            if (!Loaded)
            {
                Loaded = true;
                // Cells take a third of the page width inside the padding, plus 25: width 375 and
                // left padding 10 give 25 + 355/3 ≈ 143.3.
                CellHeight = 25 + (Application.Current.MainPage.Width - Gallery.Padding.Left * 2) / 3;
                // Row 0 has to exist before the first cell is placed in it.
                Gallery.RowDefinitions.Add(
                    new RowDefinition { Height = new GridLength(CellHeight) }
                );
                LoadImages();
            }
        }

        async void LoadImages()
        {
            ActivityIndicator.IsVisible = true;
            ActivityIndicator.IsRunning = true;
            Overlay.IsVisible = true;
            await NetworkManager.Instance.WpLogin();
            var list = await NetworkManager.Instance.WpFanartAsync(CurrentPage);
            // An empty result leaves CurrentPage as is, so the next scroll requests the same page
            // again.
            if (list.Count > 0) {
                CurrentPage += 1;
            }
            foreach (var i in list)
            {
                var gal = new GalleryCell(i);
                gal.Delegate = this;
                Gallery.Children.Add(gal, this.column, this.row);
                // Filling column 2 moves to a new row, whose definition is added now with the same
                // height.
                if (this.column == 2)
                {
                    this.row++;
                    this.column = 0;
                    Gallery.RowDefinitions.Add(
                    new RowDefinition { Height = new GridLength(CellHeight) }
                );
                }
                else
                {
                    this.column++;
                }
            }
            ActivityIndicator.IsVisible = false;
            ActivityIndicator.IsRunning = false;
            Overlay.IsVisible = false;
        }

        void GalleryDelegate.Select(WPImage ImageFile)
        {
            var gdet = new Pages.GalleryDetail(ImageFile);
            // Shown modally, so the detail page sits over the gallery without entering its
            // navigation stack.
            Navigation.PushModalAsync(gdet);
        }

        void Next(System.Object sender, System.EventArgs e)
        {
        }

        void Prev(System.Object sender, System.EventArgs e)
        {
            CurrentPage -= 1;
            LoadImages();
        }
    }
}
