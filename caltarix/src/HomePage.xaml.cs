/*
 * Shows the home screen: each time the page appears it runs a background load through the IDrive
 * dependency service, then builds a video thumbnail with a tappable play icon. The load calls
 * Auth, LoadDrive, then fetches the home video id and its preview bytes, and SetThumb builds the
 * view from those fields. The busy overlay and activity indicator are shown during the load and
 * hidden either when the thumbnail is placed or when the load throws. The video content is dropped
 * when the page disappears, so every appearance loads it again. Tapping play opens the video's
 * watch page modally, and the other buttons switch tabs of the parent TabbedPage or push the info
 * and settings pages.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using System.Threading.Tasks;
using caltarix.Common;
using System.IO;
using Plugin.GoogleAnalytics;

namespace caltarix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        
        /// <summary>
        /// Id of the home video from the drive service; Play_Tapped appends it to the watch URL.
        /// </summary>
        string VideoId;
        /// <summary>
        /// Raw preview image bytes; SetThumb wraps them in a fresh MemoryStream each time the image
        /// source asks for a stream.
        /// </summary>
        byte[] VideoPre;
        string ytsource;
        Data.Playlist ytvideo;

        bool Loaded;

        YTView NewYTView;

        public HomePage()
        {
            InitializeComponent();     
            NavigationPage.SetHasNavigationBar(this, false);
           
        }
        
        void Info(object sender, EventArgs e)
        {
            var content = new InfoHome();
            Navigation.PushAsync(content);
        }

        void Settings(object sender, EventArgs e)
        {
            var content = new HomeSettings();
            Navigation.PushAsync(content);
        }

        /// <summary>
        /// This is an async void override, so exceptions from LoadHomeVideo are caught here. A
        /// failed load then only hides the busy overlay instead of leaving it on screen. The
        /// analytics view is sent only on Android.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            Loaded = true;

            try
            {
                await LoadHomeVideo();
            }
            catch (Exception)
            {
                ActivityIndicator.IsVisible = false;
                ActivityIndicator.IsRunning = false;
                Overlay.IsVisible = false;
            }

            if (DeviceInfo.Platform == DevicePlatform.Android)
                GoogleAnalytics.Current.Tracker.SendView("HomePage");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clearing the content releases the thumbnail; OnAppearing builds it again.
            this.HomeVideo.Content = null;
        }

        public Task LoadHomeVideo()
        {
            // The work runs on a thread-pool thread, so every UI change inside it is posted with
            // BeginInvokeOnMainThread. The four service calls are awaited in order: auth, drive
            // load, video id, then preview. SetThumb reads the fields they fill, so it must come
            // last.
            return Task.Run(async () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ActivityIndicator.IsVisible = true;
                    ActivityIndicator.IsRunning = true;
                    Overlay.IsVisible = true;
                });
                await DependencyService.Get<IDrive>(DependencyFetchTarget.GlobalInstance).Auth();
                await DependencyService.Get<IDrive>(DependencyFetchTarget.GlobalInstance).LoadDrive();
                VideoId = await DependencyService.Get<IDrive>(DependencyFetchTarget.GlobalInstance).LoadHomeVideo();
                VideoPre = await DependencyService.Get<IDrive>(DependencyFetchTarget.GlobalInstance).LoadVideoPreview();

                SetThumb();
            });
        }

        void SetThumb()
        {
            // The factory returns a new stream on each call, so the image can be decoded again
            // after an earlier stream has been consumed.
            var imageSource = ImageSource.FromStream(() => {
                return new MemoryStream(VideoPre);
            });

            var imageThumb = new CachedImage
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CacheDuration = TimeSpan.FromDays(30),
                RetryCount = 0,
                RetryDelay = 250,
                BitmapOptimizations = false,
                Source = imageSource
            };
            // Proportional bounds (0,0,1,1) with the All flags make the thumbnail fill the layout.
            // The play icon below uses (0.5,0.5,0.3,0.3), which centres it at 30% of the width and
            // height.
            AbsoluteLayout.SetLayoutBounds(imageThumb, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(imageThumb, AbsoluteLayoutFlags.All);


            var play = new Image
            {
                Source = "btn_youtube_new"
            };
            AbsoluteLayout.SetLayoutBounds(play, new Rectangle(0.5, 0.5, 0.3, 0.3));
            AbsoluteLayout.SetLayoutFlags(play, AbsoluteLayoutFlags.All);


            var container = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    imageThumb,
                    play
                }
            };
            // Only the play icon takes taps, not the whole thumbnail.
            var playTap = new TapGestureRecognizer();
            playTap.Tapped += Play_Tapped;
            play.GestureRecognizers.Add(playTap);

            // SetThumb is called from the background task, so the content swap and hiding the
            // overlay are posted to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                HomeVideo.Content = container;
                ActivityIndicator.IsVisible = false;
                ActivityIndicator.IsRunning = false;
                Overlay.IsVisible = false;
            });
            
        }

        void Play_Tapped(object sender, EventArgs e)
        {
            var content = new AdvContentPage(new Uri("https://www.youtube.com/watch?v=" + VideoId), true);
            Navigation.PushModalAsync(content);
        }

        void Handle_Guarda(object sender, System.EventArgs e)
        {
            // The TabbedPage is reached as the grandparent of this page; index 1 selects the
            // second tab.
            var t = this.Parent.Parent as TabbedPage;
            t.CurrentPage = t.Children[1];
        }

        void Handle_Gioca(object sender, System.EventArgs e)
        {
            var t = this.Parent.Parent as TabbedPage;
            // Uses the same lookup to select the third tab (index 2).
            t.CurrentPage = t.Children[2];
        }

        void Handle_Test(object sender, System.EventArgs e)
        {
        }

        void Handle_Fan(object sender, EventArgs e)
        {
            var t = this.Parent.Parent as TabbedPage;
            // Uses the same lookup to select the fourth tab (index 3).
            t.CurrentPage = t.Children[3];
        }
    }

}
