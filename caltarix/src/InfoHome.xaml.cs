/*
 * About page that fills two description labels with formatted text and offers a back button that
 * works whether the page was pushed or shown modally.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoHome : ContentPage
    {

        public InfoHome()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // The strings carry inline b, i and br tags, which display as formatting only if the
            // labels render HTML text.
            DescriptionTop.Text = "<b>CALTARIX</b>, <i>Giochi per bambini e ragazzi</i>, è un canale YouTube dedicato al Toy reviewing, ovvero all’unboxing, alle prove e alle recensioni di giocattoli. <b>E noi siamo una famiglia giocherellona.</b> ";
            DescriptionBottom.Text = "Papà Marco ha iniziato a fare video spiegando i giochi che si inventava quando faceva l’educatore. Poi sono nati Luca e Sofia, in casa sono arrivati un sacco di giocattoli, e anche le sfide con mamma Giulia. <br/><br/> Con questa app <b>puoi vedere i video CALTARIX e puoi giocare</b>, utilizzando lo smartphone come supporto per i tuoi giochi o come strumento per inventarne di nuovi. <br/><br/> E se sei un CALTARIX fan puoi <b>inviare le tue fan art</b>, curiosare nella galleria di quelle già inviate o ancora seguire CALTARIX su Instagram o Facebook, dove puoi contattarci e scriverci un messaggio personale.<br/>";
        }

        void Back(object sender, EventArgs e)
        {
            // Pops the modal stack when it holds any page, otherwise the navigation stack, so the
            // same back button works for both ways of opening this page.
            if(Navigation.ModalStack.Count > 0)
            {
                Navigation.PopModalAsync();
            } else
            {
                Navigation.PopAsync();
            }
            
        }
    }
}
