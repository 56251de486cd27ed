/*
 * Shows a settings page with three pickers: the die colour, the die background colour and the
 * number of dice. Each picker is filled from a name-to-value dictionary and set to match the value
 * passed in. Only after that is its SelectedIndexChanged handler attached. A later user change
 * calls the IDadi delegate, updates the preview next to the picker and stores the choice through
 * the ISaveAndLoad dependency service under a FileHelper key. Colours are stored as hex strings
 * and the dice count as its picker label.
 */
using caltarix.Common;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace caltarix.Pages
{
    public partial class DadoSettings : ContentPage
    {
        IDadi Delegate;
        /// <summary>
        /// Maps the colour names shown in both colour pickers to their Xamarin.Forms colours.
        /// Picker indexes follow the dictionary's key order.
        /// </summary>
        Dictionary<string, Color> nameToColor;
        public DadoSettings(IDadi Delegate, Color coloreDadi, Color coloreSfondo, int numeroDadi)
        {
            InitializeComponent();
            this.Delegate = Delegate;
            NavigationPage.SetHasNavigationBar(this, false);

            nameToColor = new Dictionary<string, Color>
            {
                { "Acqua", Color.Aqua },
                { "Nero", Color.Black },
                { "Blu", Color.Blue },
                { "Fucsia", Color.Fuchsia },
                { "Grigio", Color.Gray },
                { "Verde", Color.Green },
                { "Lime", Color.Lime },
                { "Marrone", Color.Maroon },
                { "Navy", Color.Navy },
                { "Verde olive", Color.Olive },
                { "Viola", Color.Purple },
                { "Rosso", Color.Red },
                { "Argento", Color.Silver },
                { "Verde acqua", Color.Teal },
                { "Bianco", Color.White },
                { "Giallo", Color.Yellow }
            };
            foreach (string key in nameToColor.Keys)
            {
                Colore.Items.Add(key);
            }
            // Keys and Values enumerate in the same order, so the counted index of a matching
            // colour is also that colour name's picker index. If no colour matches, the picker
            // stays unselected and the preview keeps its default background.
            int indiceColore = 0;
            foreach (Color colore in nameToColor.Values)
            {
                if (colore == coloreDadi)
                {
                    Colore.SelectedIndex = indiceColore;
                    ColoreDadiValue.BackgroundColor = colore;
                }
                indiceColore++;
            }
            // The handler is attached after the initial selection, so that selection neither calls
            // the delegate nor saves anything.
            Colore.SelectedIndexChanged += (object sender, System.EventArgs args) =>
            {
                // With no selection, the die colour falls back to black, and nothing is saved.
                if (Colore.SelectedIndex == -1)
                {
                    ColoreDadiValue.BackgroundColor = Color.Black;
                    Delegate.SetColoreDadi(Color.Black);
                }
                else
                {
                    string nome = Colore.SelectedItem as string;
                    Delegate.SetColoreDadi(nameToColor[nome]);
                    ColoreDadiValue.BackgroundColor = nameToColor[nome];
                    DependencyService.Get<ISaveAndLoad>().SaveText(FileHelper.COLORE_DADI, nameToColor[nome].GetHexString());
                }
            };
            foreach (string key in nameToColor.Keys)
            {
                ColoreSfondo.Items.Add(key);
            }
            int indiceSfondo = 0;
            foreach (Color colore in nameToColor.Values)
            {
                if (colore == coloreSfondo)
                {
                    ColoreSfondo.SelectedIndex = indiceSfondo;
                    ColoreSfondoDadiValue.BackgroundColor = colore;
                }
                indiceSfondo++;
            }
            ColoreSfondo.SelectedIndexChanged += (object sender, System.EventArgs args) =>
            {
                // With no selection, the background falls back to white, and nothing is saved.
                if (ColoreSfondo.SelectedIndex == -1)
                {
                    Delegate.SetColoreDadiSfondo(Color.White);
                    ColoreSfondoDadiValue.BackgroundColor = Color.White;
                }
                else
                {
                    string nome = ColoreSfondo.SelectedItem as string;
                    Delegate.SetColoreDadiSfondo(nameToColor[nome]);
                    ColoreSfondoDadiValue.BackgroundColor = nameToColor[nome];
                    DependencyService.Get<ISaveAndLoad>().SaveText(FileHelper.SFONDO_DADI, nameToColor[nome].GetHexString());
                }
            };

            // Maps picker labels to dice counts 1 to 3. The label, not the number, is what is
            // saved.
            Dictionary<string, int> NumeroDadi = new Dictionary<string, int>
            {
                { "1", 1 },
                { "2", 2 },
                { "3", 3 }
            };
            foreach (string key in NumeroDadi.Keys)
            {
                Numero.Items.Add(key);
            }
            int indiceNumero = 0;
            foreach (int numero in NumeroDadi.Values)
            {
                if (numero == numeroDadi)
                {
                    Numero.SelectedIndex = indiceNumero;
                    NumeroDadiValue.Text = numero.ToString();
                }
                indiceNumero++;
            }
            Numero.SelectedIndexChanged += (object sender, System.EventArgs args) =>
            {
                // With no selection, the count falls back to 3.
                if (Numero.SelectedIndex == -1)
                {
                    Delegate.SetNumeroDadi(3);
                    NumeroDadiValue.Text = 3.ToString();
                }
                else
                {
                    string nome = Numero.SelectedItem as string;
                    Delegate.SetNumeroDadi(NumeroDadi[nome]);
                    NumeroDadiValue.Text = NumeroDadi[nome].ToString();
                }
                // Saves after either branch, storing the selected label text.
                DependencyService.Get<ISaveAndLoad>().SaveText(FileHelper.NUMERO_DADI, Numero.SelectedItem as string);
            };
        }

        private void Back(object sender, System.EventArgs e) 
        {
            // Returns to the page that pushed this one.
            Navigation.PopAsync();
        }

        /// <summary>
        /// The Settings handlers focus their picker so that a tap elsewhere on the row opens the
        /// same choice list.
        /// </summary>
        private void SettingsColoreDadi(object sender, System.EventArgs e) 
        {
            Colore.Focus();
        }

        private void SettingsColoreSfondoDadi(object sender, System.EventArgs e) 
        {
            ColoreSfondo.Focus();
        }

        private void SettingsNumeroDadi(object sender, System.EventArgs e) 
        {
            Numero.Focus();
        }

        /// <summary>
        /// On Android only, each appearance of the page is reported to Google Analytics as a named
        /// screen view.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendView("Dado - Impostazioni");
            }
        }
    }
}
