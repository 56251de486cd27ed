/*
 * Lets the user pick the clap challenge's length, 10, 30 or 60 seconds, stored as an int under
 * "battitempo_durata". BattitempoPage reads that key with the same default of 10.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages.Gioca.Battitempo
{
    public partial class BattitempoSettingsPage : ContentPage
    {
        public BattitempoSettingsPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            int durata = 10;

            if (Application.Current.Properties.ContainsKey("battitempo_durata"))
            {
                durata = (int)Application.Current.Properties["battitempo_durata"];
            }

            MostraDurata(durata);
        }

        void Back(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        void Info(object sender, EventArgs e)
        {
            var page = new InfoPage(Sezione.BattitoSettings);
            Navigation.PushAsync(page);
        }

        void Durata10(object sender, EventArgs e)
        {
            SetDurata(10);
        }

        void Durata30(object sender, EventArgs e)
        {
            SetDurata(30);
        }

        void Durata60(object sender, EventArgs e)
        {
            SetDurata(60);
        }

        /// <summary>
        /// Stores and persists the choice, then shows it. The value must stay an int, because
        /// BattitempoPage casts it with (int).
        /// </summary>
        void SetDurata(int durata)
        {
            Application.Current.Properties["battitempo_durata"] = durata;
            Application.Current.SavePropertiesAsync();

            MostraDurata(durata);
        }

        void MostraDurata(int durata)
        {
            DurataScelta.Text = durata + " secondi";
        }
    }
}
