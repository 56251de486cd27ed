/*
 * Shows one video: an embedded player, its title, a date and an HTML-encoded description, plus a
 * button that toggles the video in the shared Preferiti favourites store. A page built from an
 * Item keeps it and fills the view from OnAppearing. A page built from a video id downloads the
 * video through NetworkManager and fills the view from the first returned item. Both paths go
 * through Setup, which rebuilds the player inside HomeVideo; OnDisappearing and DeleteVideo remove
 * it again.
 */
using System;
using System.Collections.Generic;
using caltarix.Data;
using Plugin.GoogleAnalytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlaylistDetail : ContentPage
    {
        /// <summary>
        /// CurrentItem is the video on screen and the key checked against favourites. It stays null
        /// until an Item is passed in or a download succeeds.
        /// </summary>
        Item CurrentItem;
        bool Loaded;
        /// <summary>
        /// Identifier handed to the player; empty when the item has neither a resourceId nor an id.
        /// </summary>
        string VideoId;

        public PlaylistDetail(Item Video)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            CurrentItem = Video;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // With the id constructor, CurrentItem is still null here, so Setup returns at once
            // and the download fills the page. With the Item constructor, this rebuilds the player
            // each time the page reappears after OnDisappearing cleared it.
            Setup(CurrentItem);
        }
        void Back(object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }

        /// <summary>
        /// Removes the video if it is already a favourite, otherwise adds it, then refreshes the
        /// icon. DisplayAlert is not awaited, so the icon changes while the alert is still open.
        /// </summary>
        void Aggiungi(object sender, System.EventArgs e)
        {
            if (Preferiti.Instance.isPreferito(CurrentItem))
            {
                Preferiti.Instance.Remove(CurrentItem);
                DisplayAlert(null, " Video rimosso dai preferiti", "OK");
            }
            else
            {
                Preferiti.Instance.Add(CurrentItem);
                DisplayAlert(null, " Video aggiunto ai preferiti", "OK");
            }
            StylePreferito();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removing the player view means a page returning from the background needs
            // OnAppearing's Setup to show the video again.
            HomeVideo.Children.Clear();
        }

        void Setup(Item Video)
        {
            if (Video == null)
            {
                return;
            }

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Guarda - Video " + Video.id);
            }

            CurrentItem = Video;

            VideoId = "";
            // Playlist entries carry the video id in snippet.resourceId, and other items fall back
            // to their own id. For example, a null resourceId and an id of "abc" give VideoId
            // "abc".
            if (Video.snippet.resourceId != null)
            {
                VideoId = Video.snippet.resourceId.videoId;
            }
            else
            {
                if (Video.id != null)
                {
                    VideoId = Video.id;
                }
            }

            // The player is created on the main thread and sized to HomeVideo's width and height
            // as measured at this moment.
            Device.BeginInvokeOnMainThread(() =>
            {
                HomeVideo.Children.Clear();

                YTView ytVideo = new YTView();
                ytVideo.WidthRequest = HomeVideo.Width;
                ytVideo.HeightRequest = HomeVideo.Height;
                ytVideo.VideoId = VideoId;

                HomeVideo.Children.Add(ytVideo);
            });

            TitleLabel.Text = Video.snippet.title;

            if (Video.contentDetails != null)
            {
                // A year of 0001 means videoPublishedAt holds default(DateTime), that is, it was
                // never set, so the snippet's publishedAt is shown instead.
                if (Video.contentDetails.videoPublishedAt.ToString("yyyy") != "0001")
                {
                    // Gives a two-digit day, the full month name in the current culture, a comma
                    // and a four-digit year.
                    DateLabel.Text = Video.contentDetails.videoPublishedAt.ToString("dd MMMM, yyyy");
                }
                else
                {
                    DateLabel.Text = Video.snippet.publishedAt.ToString("dd MMMM, yyyy");
                }
            }
            else
            {
                DateLabel.Text = Video.snippet.publishedAt.ToString("dd MMMM, yyyy");
            }

            // The description is written only once per page, so a later Setup, such as on
            // reappearing, keeps the first HTML. HtmlEncode stops characters such as < and & in
            // the description from being read as markup.
            if (WebText.Source == null)
            {

                HtmlWebViewSource html = new HtmlWebViewSource();
                html.Html = "<font face='Nunito-Regular'color=\"#2774A0\">" + System.Net.WebUtility.HtmlEncode(Video.snippet.description) + "</font>";
               

                WebText.HtmlContent = html.Html;
                WebText.Source = html;
            }

            
            StylePreferito();
            WebText.Navigating -= WebText_Navigating; // ensure we don’t subscribe multiple times
            WebText.Navigating += WebText_Navigating;
        }

        public void DeleteVideo()
        {
            HomeVideo.Children.Clear();
        }


        /// <summary>
        /// Any http or https navigation, such as a tapped link, is cancelled and reopened in a
        /// modal AdvContentPage. Other schemes, including the initial HTML load, proceed inside the
        /// web view. new Uri throws UriFormatException when e.Url is relative or malformed.
        /// </summary>
        private void WebText_Navigating(object sender, WebNavigatingEventArgs e)
        {
            var uri = new System.Uri(e.Url);

            if (uri.Scheme == "http" || uri.Scheme == "https")
            {
                e.Cancel = true; // stop the in-WebView navigation

                var adv = new AdvContentPage(uri);
                Navigation.PushModalAsync(adv);
            }
        }


        public PlaylistDetail(string VideoId)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            
            DownloadData(VideoId);
        }

        /// <summary>
        /// The indicator and overlay cover the page while the request runs. If the reply has an
        /// error or no items, they are hidden again, the page stays empty and CurrentItem stays
        /// null.
        /// </summary>
        private async void DownloadData(String VideoId) {
            ActivityIndicator.IsVisible = true;
            ActivityIndicator.IsRunning = true;
            Overlay.IsVisible = true;

            Playlist playlist = await Common.NetworkManager.Instance.Video(VideoId);

            if (playlist.error == null && playlist.items.Count > 0)
            {
                Setup(playlist.items[0]);
            }

            ActivityIndicator.IsVisible = false;
            ActivityIndicator.IsRunning = false;
            Overlay.IsVisible = false;
        }


        /// <summary>
        /// Called after each Setup and each toggle so the icon always reflects the current contents
        /// of the Preferiti store.
        /// </summary>
        void StylePreferito()
        {
            if (Preferiti.Instance.isPreferito(CurrentItem))
            {
                PreferitiButton.Source = "preferiti_button_empty";
            }
            else
            {
                PreferitiButton.Source = "star_button";
            }
        }
    }
}
