/*
 * Settings screen: a switch subscribes to or unsubscribes from the "general" push-notification
 * topic through the Firebase plugin. Buttons open the privacy policy in a web page and the terms
 * section in an info page. On appearing, the switch state is set from the current subscribed
 * topics while its handler is detached, so setting it does not subscribe or unsubscribe by itself.
 */
using System;
using System.Collections.Generic;
using Plugin.FirebasePushNotification;
using Plugin.GoogleAnalytics;
using Plugin.SimpleAudioPlayer;
using Plugin.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages
{
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeSettings : ContentPage
    {
        public HomeSettings()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        void Back(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        void Handle_Toggled(object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            // Turning the switch on subscribes to "general" and turning it off unsubscribes;
            // OnAppearing reads the state back from SubscribedTopics.
            if (e.Value)
                CrossFirebasePushNotification.Current.Subscribe("general");
            else
                CrossFirebasePushNotification.Current.Unsubscribe("general");
        }

        void SettingsPrivacy(object sender, EventArgs e)
        {
            var url = "https://www.iubenda.com/privacy-policy/PRIVACY_POLICY_ID";
            var content = new WebContentPage(url);
            Navigation.PushAsync(content);
        }

        void SettingsTermini(object sender, EventArgs e)
        {
            var content = new InfoPage(Sezione.Termini);
            Navigation.PushAsync(content);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (DeviceInfo.Platform == DevicePlatform.Android)
                GoogleAnalytics.Current.Tracker.SendView("Home-Settings");
            var topics = CrossFirebasePushNotification.Current.SubscribedTopics;
            Device.BeginInvokeOnMainThread(() =>
            {
                // The handler is removed before IsToggled changes so these programmatic changes do
                // not call Subscribe or Unsubscribe, and it is re-added afterwards. The switch
                // ends off only when the topic list is non-null and empty; a null list leaves it
                // on.
                Notifiche.Toggled -= Handle_Toggled;
                Notifiche.IsToggled = true;
                
                if(topics != null && topics.Length == 0)
                    Notifiche.IsToggled = false;
                Notifiche.Toggled += Handle_Toggled;
            });
        }

        void TagsReceived(Dictionary<string, object> tags)
        {
            
        }

    }
}
