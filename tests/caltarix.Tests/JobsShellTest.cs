/*
 * Covers the app shell: tutorial pages, tabs and their bar colours, modal web and info pages, back
 * navigation, the offline alert, notification topics and video deep links, home settings and
 * shortcuts, and the parental gate. Gate computes the digit that answers the sum on screen. Modals
 * reads the application's modal stack, Tabs walks two parents up from the shown page to the
 * MainPage, and Web reads the URL of a page's "Web" view. Video waits for the detail page with a
 * given title and checks that the Guarda tab, index 1, is current.
 */
using System;
using System.Linq;
using caltarix.Device;
using caltarix.Pages;
using caltarix.Pages.Gioca.Clessidra;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace caltarix.Tests
{
    public class JobsShellTest : AppTest
    {
        /// <summary>The digit that answers the parental gate's "a + ? = n" on the screen; wrong gives another.</summary>
        internal static string Gate(Phone phone, bool right = true)
        {
            // The text "a + ? = n" splits on spaces into [a, +, ?, =, n], so the digit is n − a.
            var sum = ((Label)phone.Find("LabelCalcolo")).Text.Split(' ');
            int digit = int.Parse(sum[4]) - int.Parse(sum[0]);
            // For any digit from 0 to 9, digit % 9 + 1 differs from it: 4 gives 5, 8 gives 9 and 9
            // gives 1.
            return (right ? digit : digit % 9 + 1).ToString();
        }

        static System.Collections.Generic.IReadOnlyList<Page> Modals => Application.Current.NavigationProxy.ModalStack;

        /// <summary>
        /// The tabbed MainPage sits two Parent levels above the page currently shown.
        /// </summary>
        MainPage Tabs => (MainPage)Phone.Shown.Parent.Parent;

        static string Web(Page page) => ((UrlWebViewSource)page.FindByName<WebView>("Web").Source).Url;

        /// <summary>
        /// Start(false) stores FIRST_TIME first, so the tutorial shows only its last page, numbered
        /// 1/1.
        /// </summary>
        [Fact]
        public void LaterStartShowsOnlyTheLastTutorialPageAndEntraOpensTheTabs()
        {
            Assert.Contains("TutorialPage (1/1)", Start(false));
            Do("tap Entra");
            Assert.IsType<MainPage>(Shown<HomePage>().Parent.Parent);
        }

        [Fact]
        public void TutorialPrivacyAndTerminiOpenModallyAndClose()
        {
            Start(false);
            Do("tap Privacy");
            // Single also asserts that exactly one modal is open.
            Assert.Equal("https://www.iubenda.com/privacy-policy/59645903", Web(Assert.IsType<WebContentPage>(Modals.Single())));
            Do("tap <");
            Assert.Empty(Modals);
            Do("tap Termini");
            Assert.Contains("Titolare", Assert.IsType<InfoPage>(Modals.Single()).FindByName<Label>("Description").Text);
            Do("tap BackButton");
            Assert.Empty(Modals);
        }

        /// <summary>
        /// Before any tap, every tab shows its title. After each tap, only the chosen tab keeps its
        /// title and the bar takes that tab's colour. The order 1, 2, 3, 0 ends back on Home.
        /// </summary>
        [Fact]
        public void TabsTitleAndColourTheBarAsTheySwitch()
        {
            Start(false);
            Do("tap Entra");
            var tabs = Tabs;
            var titles = new[] { "Home", "Guarda", "Gioca", "Fan" };
            var bars = new[] { Color.FromRgb(60, 182, 252), Color.FromRgb(255, 151, 51), Color.FromRgb(181, 204, 22), Color.FromRgb(102, 45, 145) };
            Assert.Equal(new[] { "Home", "Guarda CALTARIX", "Gioca", "Fan" }, tabs.Children.Select(c => c.Title));
            Assert.Equal(bars[0], tabs.BarBackgroundColor);
            foreach (int i in new[] { 1, 2, 3, 0 })
            {
                // Each tab is tapped by its icon's file name.
                Do("tap " + ((FileImageSource)tabs.Children[i].IconImageSource).File);
                // For i = 2 the expected titles are ["", "", "Gioca", ""].
                Assert.Equal(titles.Select((t, j) => j == i ? t : ""), tabs.Children.Select(c => c.Title));
                Assert.Equal(bars[i], tabs.BarBackgroundColor);
            }
        }

        [Fact]
        public void OfflineStartAlertsThatTheInternetIsMissing()
        {
            // Environment variables are process wide, so the offline flag is cleared right after
            // use; the constructor clears it again for the next test.
            Environment.SetEnvironmentVariable("CALTARIX_OFFLINE", "1");
            Start(false);
            Do("tap Entra");
            Environment.SetEnvironmentVariable("CALTARIX_OFFLINE", null);
            // The alert is read from the phone's pending alert without being answered.
            Assert.Equal("Connessione internet assente", Assert.IsType<AlertArguments>(Phone.PendingAlert).Message);
        }

        [Fact]
        public void BackClosesAModalOrAPushedPage()
        {
            Start(false);
            Do("tap Privacy", "back");
            Assert.Empty(Modals);
            Do("tap Entra", "tap ?");
            Shown<InfoHome>();
            Do("back");
            Shown<HomePage>();
            Do("tap tab_fan", "tap Instagram");
            Shown<AdvContentPage>();
            Do("back");
            Shown<FanPage>();
            // Back must close modals and pushed pages without closing the app.
            Assert.False(Phone.Closed);
        }

        /// <summary>
        /// A fresh start must subscribe to the "general" topic. A notification received during the
        /// tutorial must show its video after Entra, and one received on Home must switch to
        /// Guarda.
        /// </summary>
        [Fact]
        public void NotificationWithVideoIdShowsThatVideoOnTheGuardaTab()
        {
            Start();
            Assert.Equal(new[] { "general" }, CrossFirebasePushNotification.Current.SubscribedTopics);
            Do("notify videoId=fKm-r5kJP1V", "tap Avanti", "tap Avanti", "tap Avanti", "tap Avanti", "tap Entra");
            Video("Album completo");
            Do("back", "tap tab_home", "notify videoId=IHa-2o76umf");
            Video("Vlog della settimana 1");
        }

        void Video(string title)
        {
            // Polls until the shown page is a PlaylistDetail whose title label already holds the
            // expected text.
            Until(() => Phone.Shown is PlaylistDetail page && page.FindByName<Label>("TitleLabel").Text == title);
            Assert.Same(Tabs.Children[1], Tabs.CurrentPage);
        }

        /// <summary>
        /// Turning Notifiche off must unsubscribe from every topic and stay off when the settings
        /// open again; turning it back on must resubscribe. The three home shortcuts must each
        /// select their tab.
        /// </summary>
        [Fact]
        public void HomeInfoSettingsAndShortcuts()
        {
            StartOn("tab_home");
            Do("tap ?");
            Assert.Contains("<b>CALTARIX</b>", Shown<InfoHome>().FindByName<Label>("DescriptionTop").Text);
            Do("back", "tap Impostazioni", "toggle Notifiche");
            Assert.Empty(CrossFirebasePushNotification.Current.SubscribedTopics);
            Do("back", "tap Impostazioni");
            Assert.False(Named<Switch>("Notifiche").IsToggled);
            Do("toggle Notifiche", "tap Termini e condizioni");
            Assert.Equal(new[] { "general" }, CrossFirebasePushNotification.Current.SubscribedTopics);
            Shown<InfoPage>();
            Do("back", "back");
            foreach (var (button, i) in new[] { ("Guarda", 1), ("Gioca", 2), ("Fan", 3) })
            {
                Do("tap tab_home", "tap " + button);
                Assert.Same(Tabs.Children[i], Tabs.CurrentPage);
            }
        }

        /// <summary>
        /// Annulla must return to the Fan page without opening anything. The sum must have
        /// one-digit operands, and only the right digit may open the address.
        /// </summary>
        [Fact]
        public void ParentalGateOpensTheAddressOnTheRightDigitAndCancelCloses()
        {
            StartOn("tab_fan");
            Do("tap Instagram", "tap Annulla");
            Shown<FanPage>();
            Do("tap Instagram");
            Assert.Matches(@"^\d \+ \? = \d$", Named<Label>("LabelCalcolo").Text);
            // Before the gate is answered, no address has been opened.
            Assert.Null(Phone.LastOpenedUri);
            Do("tap " + Gate(Phone));
            Assert.Equal("https://www.instagram.com/example_channel/", Phone.LastOpenedUri);
            Shown<FanPage>();
        }

        [Fact]
        public void GuardaCategoryOpensItsAddressThroughTheParentalGate()
        {
            StartOn("tab_guarda");
            Do("tap Sfide");
            Do("tap " + Gate(Phone));
            Assert.Equal("https://links.example/PlaylistSfide", Phone.LastOpenedUri);
            Shown<GuardaPage>();
        }

        [Fact]
        public void InfoPagesShowTheSectionAndBackCloses()
        {
            StartOn("tab_guarda");
            Do("tap ?");
            var info = Shown<InfoPage>();
            Assert.StartsWith("Scegli la categoria", info.FindByName<Label>("Description").Text);
            // The info page must take the Guarda title image and orange background, and the
            // hourglass page's info must use its own title image.
            Assert.Equal("guarda_caltarix", ((FileImageSource)info.FindByName<Image>("TitleImage").Source).File);
            Assert.Equal(Color.FromRgb(255, 151, 51), info.BackgroundColor);
            Do("back", "tap tab_gioca", "tap Clessidra", "tap ButtonInfo");
            var clessidra = Shown<ClessidraInfo>();
            Assert.Contains("<b>Clessidra</b>", clessidra.FindByName<Label>("Description").Text);
            Assert.Equal("clessidra_title", ((FileImageSource)clessidra.FindByName<Image>("TitleImage").Source).File);
            Do("back");
            Shown<ClessidraPage>();
        }

        [Fact]
        public void FanLinksOpenTheirAddressThroughTheParentalGate()
        {
            StartOn("tab_fan");
            // Each pair is a button and the address it must open once the gate is answered.
            foreach (var (link, address) in new[] { ("Instagram", "https://www.instagram.com/example_channel/"), ("Facebook", "https://www.facebook.com/examplepage"), ("YouTube", "https://www.youtube.com/user/examplechannel") })
            {
                Do("tap " + link);
                Do("tap " + Gate(Phone));
                Assert.Equal(address, Phone.LastOpenedUri);
            }
        }

        [Fact]
        public void WebPageShowsTheAddressAndBackCloses()
        {
            StartOn("tab_home");
            Do("tap Impostazioni", "tap Privacy");
            // Opened from Home settings, the privacy page is pushed, not modal, so back must
            // return to HomeSettings.
            Assert.Equal("https://www.iubenda.com/privacy-policy/PRIVACY_POLICY_ID", Web(Shown<WebContentPage>()));
            Do("back");
            Shown<HomeSettings>();
        }
    }
}
