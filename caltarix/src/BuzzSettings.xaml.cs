/*
 * Lists the available sounds in the Suono picker and reports the chosen one back through the IBuzz
 * delegate it was given. SoundList maps each display name to its resource file name. The
 * constructor fills the picker from the keys and preselects the entry whose file matches the name
 * it was passed. Only after that does it subscribe to selection changes, so the preselection is
 * not reported back. SuonoValue shows the current choice as text.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.GoogleAnalytics;

namespace caltarix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuzzSettings : ContentPage
    {
        /// <summary>
        /// Receiver of SetSound calls for every selection change.
        /// </summary>
        IBuzz Delegate;
        Dictionary<String, String> SoundList;

        public BuzzSettings(IBuzz Delegate, String SoundName)
        {
            InitializeComponent();
            this.Delegate = Delegate;
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            SoundList = new Dictionary<string, string> {
                {"Applauso", "Applauso.wav"},
                {"Batteria", "Batteria.wav"},
                {"Boing", "Boing.wav"},
                {"Buzz", "Buzz.wav"},
                {"Campanello", "Campanello.wav"},
                {"Ding Dong", "DingDong.wav"},
                {"Esplosione", "Esplosione.wav"},
                {"Fail", "Fail.wav"},
                {"Mucca", "Mucca.wav"},
                {"Puzzetta", "Puzzetta.wav"},
                {"Sciacquone", "Sciacquone.wav"},
                {"Sirena", "Sirena.wav"},
                {"Tocco di magia", "Toccodimagia.wav"},
                {"Vetro che si rompe", "Vetrochesirompe.wav"}
            };
            // Counts keys in the same order they are added to the picker, so i is the index of k
            // in Suono.Items.
            int i = 0;
            foreach (String k in SoundList.Keys)
            {
                Suono.Items.Add(k);
                // Matches by file name, not display name: opened with "DingDong.wav", the picker
                // shows "Ding Dong". A name not in the list leaves nothing selected.
                if (SoundName == SoundList[k])
                {
                    Suono.SelectedIndex = i;
                    SuonoValue.Text = k;
                }
                i += 1;
            }
            Suono.SelectedIndexChanged += (sender, args) =>
            {
                // An index of -1 means no selection, which falls back to Buzz.wav.
                if (Suono.SelectedIndex == -1)
                {
                    Delegate.SetSound("Buzz.wav");
                    SuonoValue.Text = "Buzz";
                }
                else
                {
                    String sn = Suono.SelectedItem as string;
                    // The picker holds only SoundList keys, so the lookup finds the file for any
                    // selected item.
                    Delegate.SetSound(SoundList[sn]);
                    SuonoValue.Text = sn;
                }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Buzz - Impostazioni");
            }
        }

        void Back(System.Object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }

        void SettingsSuono(System.Object sender, System.EventArgs e)
        {
            Suono.Focus();
        }
    }
}
