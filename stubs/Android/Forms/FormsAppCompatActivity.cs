// Stands in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: LoadApplication shows the app's pages
// through the Platform, the lifecycle goes to the Application (first OnStart: Start; OnPause: Sleep; a later
// OnResume: Resume; OnDestroy: the pages leave the screen), and the back button goes to the shown root page
// first.
using System;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;
        bool started, paused;

        /// <summary>
        /// What the screen shows (for the stand-in phone).
        /// </summary>
        public Platform Platform { get; private set; }

        protected void LoadApplication(Application application)
        {
            if (application == null)
                throw new ArgumentNullException(nameof(application));
            this.application = application;
            Application.SetCurrentApplication(application);
            Platform = new Platform(this, application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started)
            {
                started = true;
                application?.SendStart();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (paused)
            {
                paused = false;
                application?.SendResume();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            paused = true;
            application?.SendSleep();
        }

        protected override void OnDestroy()
        {
            Platform?.Dispose();
            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            if (Platform != null && Platform.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }
    }
}
