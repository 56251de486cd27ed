/*
 * Shows the introduction as a carousel and hands over to MainPage when the user taps the enter
 * button. When AlreadyLoaded is true, the introduction pages are removed so only the final page
 * remains. Leaving sets the FIRST_TIME setting and swaps MainPage in as the navigation root. The
 * other buttons open the privacy or terms pages modally, or move the carousel forward.
 */
using System;
using System.Threading.Tasks;
using Plugin.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages
{

    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class TutorialPage : CarouselPage
    {
        public TutorialPage(bool AlreadyLoaded)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            var tg = new TapGestureRecognizer();
            tg.Tapped += Tg_Tapped;
            EntraButton.GestureRecognizers.Add(tg);

            // The removal is posted to the main thread, so it runs after the constructor has
            // returned.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (AlreadyLoaded)
                {
                    Children.Remove(page1);
                    Children.Remove(page2);
                    Children.Remove(page3);
                    Children.Remove(page4);
                }
            });
        }

        private void Tg_Tapped(object sender, EventArgs e)
        {
            Device.InvokeOnMainThreadAsync(GoToMain);
        }

        async Task GoToMain()
        {
            try
            {
                // Stored before navigating, so the flag is set even when the navigation below
                // fails.
                CrossSettings.Current.AddOrUpdateValue("FIRST_TIME", true);

                MainPage main = new MainPage();
                // Inserting MainPage beneath the current root and then popping leaves MainPage as
                // the only page, without an animation.
                Navigation.InsertPageBefore(main, Navigation.NavigationStack[0]);
                await Navigation.PopAsync(false).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // When that fails, the app's root page is replaced outright.
                MainPage main = new MainPage();
                Application.Current.MainPage = main;
            }
        }

        void Privacy(System.Object sender, System.EventArgs e)
        {
            WebContentPage page = new WebContentPage("https://www.iubenda.com/privacy-policy/59645903");
            Navigation.PushModalAsync(page);
        }

        void Termini(System.Object sender, System.EventArgs e)
        {
            InfoPage page = new InfoPage(Sezione.Termini);
            Navigation.PushModalAsync(page);
        }

        void ToPage2(System.Object sender, System.EventArgs e)
        {
            CurrentPage = page2;
        }

        void ToPage3(System.Object sender, System.EventArgs e)
        {
            CurrentPage = page3;
        }

        void ToPage4(System.Object sender, System.EventArgs e)
        {
            CurrentPage = page4;
        }

        void ToPage5(System.Object sender, System.EventArgs e)
        {
            CurrentPage = page5;
        }
    }
}
