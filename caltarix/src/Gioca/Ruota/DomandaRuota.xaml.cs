/*
 * Edits one element's title on the most recent wheel in RuoteApp.Ruote, saving after every text
 * change. The constructor chooses the mode: given text, changes go to the element at Index; given
 * null, they go to the wheel's last element.
 */
using System;
using System.Linq;
using caltarix.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages.Gioca.Ruota
{
    public partial class DomandaRuota : ContentPage
    {
        private bool Editing;
        private int Index;

        public DomandaRuota(string Text, int Index)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            this.Index = Index;

            // A null Text means the page is creating an entry, so Index is ignored and the last
            // element receives the title.
            if (Text == null)
                Editing = false;
            else
            {
                Nome.Text = Text;
                Editing = true;
            }

            Nome.Focus();

            // The handler is attached after Nome.Text is filled, so setting the initial text
            // neither writes back nor saves.
            Nome.TextChanged += Nome_TextChanged;
        }

        void Nome_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Editing)
                (RuoteApp.Ruote.Last().Elements[Index]).Title = e.NewTextValue;
            else
                (RuoteApp.Ruote.Last().Elements.Last()).Title = e.NewTextValue;

            RuoteApp.Save();
        }

        private void Back(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private void Info(object sender, EventArgs e)
        {
            InfoPage pagina = new InfoPage(Sezione.RuotaCrea);
            Navigation.PushAsync(pagina);
        }
    }
}
