/*
 * Shows the given address in the Web view with the navigation bar hidden. Back closes the page
 * whether it was pushed or shown modally.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class WebContentPage : ContentPage
    {

        public WebContentPage(string Source)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            Web.Source = Source;

        }


        void Back(System.Object sender, System.EventArgs e)
        {
            // With modals open, a push is tried first and PopModalAsync is used if PopAsync
            // throws; with none open, only PopAsync is used.
            if (Navigation.ModalStack.Count > 0)
            {
                try
                {
                    Navigation.PopAsync();
                }
                catch
                {
                    Navigation.PopModalAsync();
                }
            }
            else
            {
                Navigation.PopAsync();
            }
        }
    }
}
