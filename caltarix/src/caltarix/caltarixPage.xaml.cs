/*
 * A content page whose layout comes from its XAML; OnAppearing only calls the base.
 */
using Xamarin.Forms;

namespace caltarix
{
    public partial class caltarixPage : ContentPage
    {
        public caltarixPage()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
