/*
 * Sets up the Xamarin.Forms application. At construction it installs a process-wide certificate
 * check and starts on a tutorial page inside a NavigationPage. It also turns on Google Analytics
 * on Android and App Center crash reporting. On start it wires Firebase push notifications: it
 * registers once per install, and when an opened notification carries a video id it switches to
 * the second tab and pushes a playlist detail page. DoBack and Pop walk the same MainPage →
 * TabbedPage → current tab NavigationPage chain, so back handling can first ask whether the tab
 * can pop and then pop.
 */
using Plugin.GoogleAnalytics;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Xamarin.Forms;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using caltarix.Pages;
using Plugin.FirebasePushNotification;
using System.Collections.Generic;
using Xamarin.Essentials;
using Plugin.Settings;
using System;

namespace caltarix
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // Replaces the ServicePointManager callback for the whole process, so a connection is
            // accepted only when the platform reports no SSL policy errors for the certificate.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            };

            // A missing setting reads as false; nothing in this class writes it.
            bool firstTime = CrossSettings.Current.GetValueOrDefault("FIRST_TIME", false);
            MainPage = new NavigationPage(new TutorialPage(firstTime));

            // Other platforms never call InitTracker.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Config.TrackingId = "{Your Google Analytics tracking id here}";
                GoogleAnalytics.Current.Config.AppId = "CALTARIX";
                GoogleAnalytics.Current.Config.AppName = "CALTARIXApp";
                GoogleAnalytics.Current.Config.AppVersion = "1.0";
                // The Config fields are set before this call so the tracker starts with them.
                GoogleAnalytics.Current.InitTracker();
            }

            // One string carries a key per platform, and passing Crashes enables crash reporting.
            AppCenter.Start("android={Your Android App secret here};" +
                  "uwp={Your UWP App secret here};" +
                  "ios={Your iOS App secret here};", typeof(Crashes));
            
        }

        protected override void OnStart()
        {
            ConfigFirebaseMessages();
        }
        void ConfigFirebaseMessages()
        {
            // The flag makes registration and the "general" topic subscription happen once per
            // install, while the handlers below are attached on each OnStart.
            if (!Preferences.ContainsKey("firebase_first_launch"))
            {
                CrossFirebasePushNotification.Current.RegisterForPushNotifications();
                CrossFirebasePushNotification.Current.Subscribe("general");
                Preferences.Set("firebase_first_launch", true);
            }

            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
            {
                return;
            };

            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
                return;
            };

            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                if (p.Data.ContainsKey("videoId"))
                {
                    string videoId = p.Data["videoId"].ToString();
                    try
                    {
                        if(videoId!= null)
                        {
                            var pp = new PlaylistDetail(videoId);
                            // The casts assume MainPage is a NavigationPage showing the tabs (as
                            // DoBack reads it); otherwise (the tutorial shows) this throws and the
                            // catch keeps the id for the tabs to open when they appear.
                            TabbedPage tabbedPage = (TabbedPage)((NavigationPage)Current.MainPage).CurrentPage;
                            // Children[1] is the second tab; with fewer than two tabs this throws
                            // and falls into the catch.
                            tabbedPage.CurrentPage = tabbedPage.Children[1];
                            // The push is not awaited, so failures after it starts are not caught
                            // here.
                            tabbedPage.CurrentPage.Navigation.PushAsync(pp);
                        }
                        
                    }
                    catch
                    {
                        if (videoId != null)
                        {
                            VideoIdNotification = p.Data["videoId"].ToString();
                        }
                        
                    }

                }
                return;
            };

            CrossFirebasePushNotification.Current.OnNotificationAction += (s, p) =>
            {
                if (!string.IsNullOrEmpty(p.Identifier))
                {
                    foreach (KeyValuePair<string, object> data in p.Data)
                    {
                    }
                }
                return;
            };
        }

        /// <summary>
        /// Static so it outlives the handler; in this class only the catch path sets it, and
        /// nothing clears it.
        /// </summary>
        public static string VideoIdNotification;

        /// <summary>
        /// True while the current tab's stack holds more than one page; for example, a count of 1
        /// gives false. It is also true whenever the chain is not NavigationPage → TabbedPage →
        /// NavigationPage.
        /// </summary>
        public bool DoBack
        {
            get
            {
                var mn = MainPage as NavigationPage;
                if (mn != null)
                {
                    var t = mn.CurrentPage as TabbedPage;
                    if (t != null)
                    {
                        var page = t.CurrentPage as NavigationPage;

                        if (page != null)
                        {
                            return page.Navigation.NavigationStack.Count > 1;
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Pops one page from the current tab's stack and does nothing when the chain does not
        /// match.
        /// </summary>
        public void Pop()
        {
            var mn = MainPage as NavigationPage;
            if (mn != null)
            {
                var t = mn.CurrentPage as TabbedPage;
                if (t != null)
                {
                    var tab = t.CurrentPage as NavigationPage;
                    if (tab != null)
                    {
                        tab.Navigation.PopAsync();
                    }  
                }
            }
        }

        protected override void OnSleep()
        {
            // Subscribers to "SLEEP" with App as the sender type are notified.
            MessagingCenter.Send<App>(this, "SLEEP");
        }
        protected override void OnResume()
        {
        }
    }
}
