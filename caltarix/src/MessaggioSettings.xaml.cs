/*
 * Edits the message's text, shake toggle, text and background colour, and font. Each colour picker
 * change goes straight to the IMessaggio delegate and is saved through ISaveAndLoad as a hex
 * string. The text is only handed over and saved when Back is pressed. Font choice opens a
 * FontPage that calls back into this page's IMessaggioFont.SetFont, which saves both platform
 * fonts, refreshes the preview and forwards them to the caller's font delegate.
 */
using System;
using System.Collections.Generic;
using caltarix.Common;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static caltarix.Common.FileHelper;

namespace caltarix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessaggioSettings : ContentPage, IMessaggioFont
    {
        /// <summary>
        /// Receives every text, colour and shake change; DelegateFont receives only the font
        /// changes relayed from SetFont.
        /// </summary>
        IMessaggio Delegate;
        IMessaggioFont DelegateFont;
        Dictionary<string, Color> nameToColor;
        public MessaggioSettings(IMessaggio Delegate, IMessaggioFont DelegateFont, string Testo, bool Shake, Color TextColor, Color BGColor, string FontIOS, string FontAndroid)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            this.Delegate = Delegate;
            this.DelegateFont = DelegateFont;
            this.Testo.Text = Testo;
            this.Shake.IsToggled = Shake;

            // Maps display name to colour. Picker rows are built from Keys and preselected by
            // position in Values, which relies on Dictionary enumerating both in the same order.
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
                { "Giallo", Color.Yellow },
            };

            foreach (string item in nameToColor.Keys)
            {
                Colore.Items.Add(item);
            }

            // Preselects the row whose colour equals TextColor exactly; if none matches, the
            // picker keeps its unset index. This runs before the handler below is attached, so the
            // initial selection neither calls the delegate nor writes the file.
            int i = 0;
            foreach (Color value in nameToColor.Values)
            {
                if (value == TextColor)
                {
                    Colore.SelectedIndex = i;
                    ColoreTestoValue.BackgroundColor = value;
                }
                i++;
            }
            Colore.SelectedIndexChanged += (object sender, EventArgs args) =>
            {
                // An index of -1, a cleared selection, falls back to Color.Default for the
                // delegate, the swatch and the saved value.
                if (Colore.SelectedIndex == -1)
                {
                    Delegate.SetColore(Color.Default);
                    ColoreTestoValue.BackgroundColor = Color.Default;
                    DependencyService.Get<ISaveAndLoad>().SaveText(COLORE_TESTO_FILE, StringUtils.GetHexString(Color.Default));
                }
                else
                {
                    // The selected row text was added from the dictionary keys, so the lookup
                    // finds an entry for every row.
                    string value = Colore.SelectedItem as string;
                    Delegate.SetColore(nameToColor[value]);
                    ColoreTestoValue.BackgroundColor = nameToColor[value];
                    DependencyService.Get<ISaveAndLoad>().SaveText(COLORE_TESTO_FILE, StringUtils.GetHexString(nameToColor[value]));
                }
            };

            foreach (string item in nameToColor.Keys)
            {
                ColoreSfondo.Items.Add(item);
            }

            i = 0;
            foreach (Color value in nameToColor.Values)
            {
                if (value == BGColor)
                {
                    ColoreSfondo.SelectedIndex = i;
                    ColoreSfondoValue.BackgroundColor = value;
                }
                i++;
            }
            ColoreSfondo.SelectedIndexChanged += (object sender, EventArgs args) =>
            {
                if (ColoreSfondo.SelectedIndex == -1)
                {
                    Delegate.SetColoreSfondo(Color.White);
                    ColoreSfondoValue.BackgroundColor = Color.White;
                    DependencyService.Get<ISaveAndLoad>().SaveText(COLORE_SFONDO_FILE, StringUtils.GetHexString(Color.Default));
                }
                else
                {
                    string value = ColoreSfondo.SelectedItem as string;
                    Delegate.SetColoreSfondo(nameToColor[value]);
                    ColoreSfondoValue.BackgroundColor = nameToColor[value];
                    DependencyService.Get<ISaveAndLoad>().SaveText(COLORE_SFONDO_FILE, StringUtils.GetHexString(nameToColor[value]));
                }
            };

            FontTesto.FontFamily = FontIOS;
            iOSFont.Value = FontIOS;
            AndroidFont.Value = FontAndroid;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendView("Messaggio - Impostazioni");
            }
        }
        void Back(object sender, EventArgs e)
        {
            // The text reaches the delegate even when null, but is written to MESSAGGIO_FILE only
            // when it has a value.
            Delegate.SetTesto(Testo.Text);
            if (Testo.Text != null)
            {
                DependencyService.Get<ISaveAndLoad>().SaveText(MESSAGGIO_FILE, Testo.Text);
            }
            Navigation.PopAsync();
        }
        void SettingsColoreTesto(object sender, EventArgs e)
        {
            Colore.Focus();
        }
        void SettingsColoreSfondo(object sender, EventArgs e)
        {
            ColoreSfondo.Focus();
        }
        /// <summary>
        /// Shake changes reach the delegate only; nothing is saved here.
        /// </summary>
        void Handle_Toggled(object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            Delegate.SetShake(e.Value);
        }
        void ShowFonts(object sender, EventArgs e)
        {
            // The font page reports its choice back through this page's SetFont, not directly to
            // DelegateFont.
            FontPage page = new FontPage();
            page.Delegate = this;
            Navigation.PushAsync(page);
        }
        /// <summary>
        /// Saves both names, shows the iOS name on the preview label, then relays to DelegateFont
        /// so the caller updates as well.
        /// </summary>
        void IMessaggioFont.SetFont(string ios, string android)
        {
            DependencyService.Get<ISaveAndLoad>().SaveText(FONT_FILE_IOS, ios);
            DependencyService.Get<ISaveAndLoad>().SaveText(FONT_FILE_ANDROID, android);

            FontTesto.FontFamily = ios;
            iOSFont.Value = ios;
            AndroidFont.Value = android;

            DelegateFont.SetFont(ios, android);
        }
    }
}
