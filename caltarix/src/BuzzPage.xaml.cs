/*
 * Loops one embedded sound while a button is held and stops it on release or when the page goes
 * away. LoadSound reads the named file from the App assembly's manifest resources and loads it
 * into the shared CrossSimpleAudioPlayer. The settings page receives CurrentSound so it can show
 * the current choice, and it calls back through IBuzz.SetSound to swap the sound.
 */
using System;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.GoogleAnalytics;
using Plugin.SimpleAudioPlayer;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace caltarix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuzzPage : ContentPage, IBuzz
    {
        /// <summary>
        /// Resource file name of the loaded sound, handed to the settings page so it can preselect
        /// it.
        /// </summary>
        String CurrentSound;

        public BuzzPage()
        {
            InitializeComponent();
            // Loads the default sound up front, so the button plays something before any setting
            // is chosen.
            LoadSound("Buzz.wav");
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Buzz");
            }
        }

        void Back(System.Object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }

        void Info(System.Object sender, System.EventArgs e)
        {
            var nextPage = new Pages.InfoPage(Sezione.Buzz);
            Navigation.PushAsync(nextPage);
        }

        void Handle_Pressed(System.Object sender, System.EventArgs e)
        {
            var Player = CrossSimpleAudioPlayer.Current;
            // Loop is set on every press, so the sound repeats until Handle_Released stops it.
            Player.Loop = true;
            Player.Play();
        }

        void Handle_Released(System.Object sender, System.EventArgs e)
        {
            var Player = CrossSimpleAudioPlayer.Current;
            Player.Stop();
        }

        void LoadSound(String filename)
        {
            this.CurrentSound = filename;
            // The resource name is the prefix plus the file name, so "Buzz.wav" is looked up as
            // "caltarix.Sounds.Buzz.wav".
            var s = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("caltarix.Sounds." + CurrentSound);
            var Player = CrossSimpleAudioPlayer.Current;
            Player.Load(s);
            s.Dispose();
        }

        // IBuzz implementation
        void IBuzz.SetSound(string filename)
        {
            this.LoadSound(filename);
        }

        void Settings(System.Object sender, System.EventArgs e)
        {
            var bs = new Pages.BuzzSettings(this, CurrentSound);
            Navigation.PushAsync(bs);
        }

        protected override void OnDisappearing()
        {
            var Player = CrossSimpleAudioPlayer.Current;
            // Stops playback whenever the page is covered or left, including when settings or info
            // are pushed.
            Player.Stop();
        }
    }
}
