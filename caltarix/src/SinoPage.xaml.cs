/*
 * Plays yes and no sound clips stored as embedded resources. Each press of PushSi or PushNo loads
 * the next of up to twenty clips for that button, plays it on the single shared
 * CrossSimpleAudioPlayer and dims the button for a while. The two counters advance independently,
 * but pausa and the player are shared, so a press of either button is ignored while any clip is
 * still playing. Releasing a button or leaving the page stops playback.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

using Plugin.GoogleAnalytics;
using Plugin.SimpleAudioPlayer;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SinoPage : ContentPage
    {
        /// <summary>
        /// Each counter holds the number of the last clip played for its button, 0 before the first
        /// press; values then cycle from 1 to 20.
        /// </summary>
        int countNo = 0;
        int countSi = 0;
        int pausa = 0;

        public SinoPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Buzz");
            }
        }
        void Back(object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }

        void Info(object sender, System.EventArgs e)
        {
            InfoPage infoPage = new InfoPage(Sezione.Sino);

            Navigation.PushAsync(infoPage);
        }

        private async void Handle_Pressed_No(object sender, System.EventArgs e)
        {
            var player = CrossSimpleAudioPlayer.Current;
            if (!player.IsPlaying)
            {
                // Below 20 the counter increments, and at 20 it wraps back to 1, so the
                // twenty-first press replays clip 1.
                if (countNo < 20)
                {
                    countNo++;
                }
                else
                {
                    countNo = 1;
                }

                player.Load(LoadSound("no0" + countNo.ToString() + ".wav"));

                // Duration is in seconds, so multiplying by 1500 gives 1.5 times the clip length
                // in milliseconds. For example, a 0.4 s clip gives 600, raised to the 1000 ms
                // minimum, while a 2 s clip gives 3000.
                pausa = (int)(player.Duration * 1500);
                if (pausa < 1000)
                {
                    pausa = 1000;
                }

                PushNo.Opacity = 0.5;

                player.Play();

                await Task.Delay(pausa);

                PushNo.Opacity = 1;
            }
        }

        private async void Handle_Pressed_Si(object sender, System.EventArgs e)
        {
            var player = CrossSimpleAudioPlayer.Current;
            if (!player.IsPlaying)
            {
                if (countSi < 20)
                {
                    countSi++;
                }
                else
                {
                    countSi = 1;
                }

                player.Load(LoadSound("si0" + countSi.ToString() + ".wav"));

                pausa = (int)(player.Duration * 1500);
                if (pausa < 1000)
                {
                    pausa = 1000;
                }

                PushSi.Opacity = 0.5;
                player.Play();

                await Task.Delay(pausa);
                PushSi.Opacity = 1;
            }
        }

        /// <summary>
        /// Stops the shared player on release, so holding a button plays the clip only until
        /// release; the dimming still lasts the full pausa.
        /// </summary>
        private void Handle_Released(object sender, System.EventArgs e)
        {
            CrossSimpleAudioPlayer.Current.Stop();
        }

        /// <summary>
        /// Embedded resource names join the default namespace and the folder path, so Sounds/x.wav
        /// is read as caltarix.Sounds.x.wav. GetManifestResourceStream returns null when no
        /// resource has that name.
        /// </summary>
        Stream LoadSound(string filename)
        {
            var assembly = typeof(App).GetTypeInfo().Assembly;
            return (assembly.GetManifestResourceStream("caltarix.Sounds." + filename));
        }

        /// <summary>
        /// Stops any clip that is still playing so sound does not carry on after leaving the page.
        /// </summary>
        protected override void OnDisappearing()
        {
            CrossSimpleAudioPlayer.Current.Stop();
        }
    }
}
