using Android.App;
using Android.Content.PM;
using Android.OS;
using Com.Google.Android.Youtube.Player;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace caltarix.Droid
{
    [Activity(Label = "caltarix", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// The YouTube player YTViewRenderer shows; null when none.
        /// </summary>
        public IYouTubePlayer Player;

        public bool isYouTubePlayerFullScreen;

        public bool isPaused;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Forms.Init(this, savedInstanceState);

            // The shake pages turn with the phone while they show.
            Orientamento<DadoPageRenderer>();
            Orientamento<MessaggioPageRenderer>();
            Orientamento<MessaggioFullScreenPageRenderer>();

            LoadApplication(new App());
        }

        void Orientamento<T>() where T : class
        {
            MessagingCenter.Subscribe<T>(this, "allowLandScapePortrait", (sender) => RequestedOrientation = ScreenOrientation.Sensor);
            MessagingCenter.Subscribe<T>(this, "preventLandScape", (sender) => RequestedOrientation = ScreenOrientation.Portrait);
        }

        protected override void OnPause()
        {
            isPaused = true;
            base.OnPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
            isPaused = false;
        }

        /// <summary>
        /// Leaves the video's fullscreen first, then pops the current tab's page; a modal page on top is
        /// closed by the activity's own back.
        /// </summary>
        public override void OnBackPressed()
        {
            App app = (App)Xamarin.Forms.Application.Current;
            if (Player != null && isYouTubePlayerFullScreen)
            {
                Player.SetFullscreen(false);
            }
            else if (app.DoBack && app.MainPage.Navigation.ModalStack.Count == 0)
            {
                app.Pop();
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
