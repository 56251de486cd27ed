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
        Dictionary<string, Color> nameToColor;
        public DadoSettings(IDadi Delegate, Color C, Color B, int N)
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
            int I = 0;
            foreach (Color key in nameToColor.Values)
            {
                if (key == C)
                {
                    Colore.SelectedIndex = I;
                    ColoreDadiValue.BackgroundColor = key;
                }
                I++;
            }
            Colore.SelectedIndexChanged += (object sender, System.EventArgs args) =>
            {
                if (Colore.SelectedIndex == -1)
                {
                    ColoreDadiValue.BackgroundColor = Color.Black;
                    Delegate.SetColoreDadi(Color.Black);
                }
                else
                {
                    string S = Colore.SelectedItem as string;
                    Delegate.SetColoreDadi(nameToColor[S]);
                    ColoreDadiValue.BackgroundColor = nameToColor[S];
                    DependencyService.Get<ISaveAndLoad>().SaveText(FileHelper.COLORE_DADI, nameToColor[S].GetHexString());
                }
            };
            foreach (string key in nameToColor.Keys)
            {
                ColoreSfondo.Items.Add(key);
            }
            int I2 = 0;
            foreach (Color key in nameToColor.Values)
            {
                if (key == B)
                {
                    ColoreSfondo.SelectedIndex = I2;
                    ColoreSfondoDadiValue.BackgroundColor = key;
                }
                I2++;
            }
            ColoreSfondo.SelectedIndexChanged += (object sender, System.EventArgs args) =>
            {
                if (ColoreSfondo.SelectedIndex == -1)
                {
                    Delegate.SetColoreDadiSfondo(Color.White);
                    ColoreSfondoDadiValue.BackgroundColor = Color.White;
                }
                else
                {
                    string S = ColoreSfondo.SelectedItem as string;
                    Delegate.SetColoreDadiSfondo(nameToColor[S]);
                    ColoreSfondoDadiValue.BackgroundColor = nameToColor[S];
                    DependencyService.Get<ISaveAndLoad>().SaveText(FileHelper.SFONDO_DADI, nameToColor[S].GetHexString());
                }
            };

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
            int I3 = 0;
            foreach (int key in NumeroDadi.Values)
            {
                if (key == N)
                {
                    Numero.SelectedIndex = I3;
                    NumeroDadiValue.Text = key.ToString();
                }
                I3++;
            }
            Numero.SelectedIndexChanged += (object sender, System.EventArgs args) =>
            {
                if (Numero.SelectedIndex == -1)
                {
                    Delegate.SetNumeroDadi(3);
                    NumeroDadiValue.Text = 3.ToString();
                }
                else
                {
                    string S = Numero.SelectedItem as string;
                    Delegate.SetNumeroDadi(NumeroDadi[S]);
                    NumeroDadiValue.Text = NumeroDadi[S].ToString();
                }
                DependencyService.Get<ISaveAndLoad>().SaveText(FileHelper.NUMERO_DADI, Numero.SelectedItem as string);
            };
        }

        private void Back(object sender, System.EventArgs e) 
        {
            Navigation.PopAsync();
        }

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
