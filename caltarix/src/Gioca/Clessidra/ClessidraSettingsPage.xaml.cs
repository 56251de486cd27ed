/*
 * Lets the user choose the hourglass timer's sound, colour and duration, and reports each change
 * to the IClessidra passed in instead of storing it here. Starting values come from the duration
 * (milliseconds) and colour id held in the application's properties, and from the sound file name
 * given to the constructor. Each Init method fills its picker or list first and attaches change
 * handlers only afterwards, so the initial selection is not reported back. The duration pickers
 * write into Ore, Minuti and Secondi, and CalcDuration combines them into seconds with a five
 * second minimum.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using caltarix.Data;
using caltarix.Pages.Gioca;
using Plugin.GoogleAnalytics;
using Plugin.GoogleAnalytics.Abstractions;
using Plugin.SimpleAudioPlayer;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages.Gioca.Clessidra
{
    public partial class ClessidraSettingsPage : ContentPage
    {
        /// <summary>
        /// Maps the names shown in the Suono picker to sound file names. The file name is what gets
        /// passed to the delegate and matched against the constructor's SoundName.
        /// </summary>
        Dictionary<string, string> SoundList;
        IClessidra Delegate;

        /// <summary>
        /// Hour, minute and second parts of the duration. Each duration picker handler updates one
        /// of them before CalcDuration adds them together.
        /// </summary>
        long Ore;
        long Minuti;
        long Secondi;


        /// <summary>
        /// Delegate is assigned before the Init methods run because the handlers they attach call
        /// into it. SoundName is a file name such as "Buzz.wav", not a display name.
        /// </summary>
        public ClessidraSettingsPage(IClessidra Delegate, string SoundName)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            this.Delegate = Delegate;

            InitSuono(SoundName);
            InitColors();
            InitDurata();

            lbOreTitle.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));

            lbMinutiTitle.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));

            lbSecondiTitle.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));

            TapGestureRecognizer gr = new TapGestureRecognizer();

            gr.Tapped += Gr_Tapped;

            ImageAdv.GestureRecognizers.Add(gr);

            TapGestureRecognizer grlogo = new TapGestureRecognizer();

            grlogo.Tapped += Gr_Tapped_Logo;

            LogoAdv.GestureRecognizers.Add(grlogo);

            // The list starts scrolled to its first item, so the left indicator starts dimmed to
            // match what Colori_Scrolled would set.
            ColoriLeft.Opacity = 0.3;
            ColoriLeft.Rotation = 180;
        }



        /// <summary>
        /// Opens an in-app page for a store address that depends on the platform. The page is
        /// pushed modally, so it sits over this page rather than in the navigation stack.
        /// </summary>
        void Gr_Tapped(object sender, EventArgs e)
        {
            string StoreUri = "";
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                StoreUri = "https://promo.example/android";
            }
            else
            {
                StoreUri = "https://promo.example/ios";
            }


            AdvContentPage p = new AdvContentPage(new Uri(StoreUri));

            Navigation.PushModalAsync(p);
        }


        void Gr_Tapped_Logo(object sender, EventArgs e)
        {
            AdvContentPage p = new AdvContentPage(new Uri("https://promo.example/website"));

            Navigation.PushModalAsync(p);
        }

        void InitSuono(string SoundName)
        {
            SoundList = new Dictionary<string, string>() {
                { "Applauso", "Applauso.wav"},
                { "Batteria", "Batteria.wav"},
                { "Boing", "Boing.wav"},
                { "Buzz", "Buzz.wav"},
                { "Campanello", "Campanello.wav"},
                { "Ding Dong", "DingDong.wav"},
                { "Esplosione", "Esplosione.wav"},
                { "Fail", "Fail.wav"},
                { "Mucca", "Mucca.wav"},
                { "Puzzetta", "Puzzetta.wav"},
                { "Sciacquone", "Sciacquone.wav"},
                { "Sirena", "Sirena.wav"},
                { "Tocco di magia", "Toccodimagia.wav"},
                { "Vetro che si rompe", "Vetrochesirompe.wav"},
            };

            // The loop keeps i in step with the insertion order of the keys, so it equals the
            // picker index of the key being added.
            int i = 0;

            foreach (string k in SoundList.Keys)
            {
                Suono.Items.Add(k);

                // The match is made on file name values, not keys. If no value matches, the picker
                // has no selection and SuonoValue keeps its XAML text.
                if (SoundName == SoundList[k])
                {
                    Suono.SelectedIndex = i;
                    SuonoValue.Text = k;
                }

                i++;
            }

            // The handler is attached after the initial SelectedIndex is set, so opening the page
            // does not resend the current sound.
            Suono.SelectedIndexChanged += (object sender, EventArgs args) =>
            {
                // With no selection (-1) the code falls back to the Buzz sound so the delegate
                // always gets a file name.
                if (Suono.SelectedIndex == -1)
                {
                    Delegate.SetSound("Buzz.wav");
                    SuonoValue.Text = "Buzz";
                }
                else
                {
                    string o = (string)Suono.SelectedItem;
                    Delegate.SetSound(SoundList[o]);
                    SuonoValue.Text = o;
                }


            };
        }

        void InitDurata()
        {
            // The stored value is in milliseconds. For example, 3723000 becomes 3723 seconds,
            // which gives Secondi 3, Minuti 2 and Ore 1.
            long duration = (long)Application.Current.Properties["clessidra_duration"];
            Secondi = (duration / 1000) % 60;
            Minuti = (duration / 1000 / 60) % 60;
            Ore = (duration / 1000 / 60 / 60) % 24;
            lbOre.Text = Ore.ToString();
            lbMinuti.Text = Minuti.ToString();
            lbSecondi.Text = Secondi.ToString();


            List<string> oreList = new List<string>();

            for (int i = 0; i < 10; i++)
            {
                oreList.Add(i.ToString());
            }

            PickerOre.ItemsSource = oreList;
            // The picker index equals the value, because each list holds "0", "1", and so on in
            // order.
            PickerOre.SelectedIndex = (int)Ore;
            PickerOre.SelectedIndexChanged += (object sender, EventArgs args) =>
            {
                // If the selection is cleared (-1), the part counts as zero. Otherwise the index
                // is the value.
                if (PickerOre.SelectedIndex == -1) Ore = 0;
                else
                    Ore = PickerOre.SelectedIndex;

                lbOre.Text = Ore.ToString();


                CalcDuration();
            };

            List<string> minutiList = new List<string>();

            for (int i = 0; i < 60; i++)
            {
                minutiList.Add(i.ToString());
            }

            PickerMinuti.ItemsSource = minutiList;
            PickerMinuti.SelectedIndex = (int)Minuti;
            PickerMinuti.SelectedIndexChanged += (object sender, EventArgs args) =>
            {
                if (PickerMinuti.SelectedIndex == -1)
                    Minuti = 0;
                else
                    Minuti = PickerMinuti.SelectedIndex;

                lbMinuti.Text = Minuti.ToString();

                CalcDuration();
            };

            List<string> secondiList = new List<string>();

            for (int i = 0; i < 60; i++)
            {
                secondiList.Add(i.ToString());
            }

            PickerSecondi.ItemsSource = secondiList;
            PickerSecondi.SelectedIndex = (int)Secondi;
            PickerSecondi.SelectedIndexChanged += (object sender, EventArgs args) =>
            {
                if (PickerSecondi.SelectedIndex == -1)
                    Secondi = 0;
                else
                    Secondi = PickerSecondi.SelectedIndex;

                lbSecondi.Text = Secondi.ToString();

                CalcDuration();
            };
        }

        /// <summary>
        /// Sends the delegate the total duration in seconds and raises any total below five seconds
        /// to five.
        /// </summary>
        void CalcDuration()
        {
            // For example, 1 h, 2 min and 3 s gives 3600 + 120 + 3 = 3723.
            long sec = Ore * 60 * 60 + Minuti * 60 + Secondi;

            // For example, 0 h, 0 min and 3 s gives 3, which is raised to 5. The label shows 5,
            // while the Secondi field and its picker keep 3.
            if (sec < 5)
            {
                sec = 5;
                Delegate.SetDuration(sec);
                // The alert runs on the main thread. After the user dismisses it, focus is taken
                // from all three pickers so none stays open.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    lbSecondi.Text = sec.ToString();
                    await DisplayAlert("Attenzione", "La durata della Clessidra deve essere di almeno 5 secondi", "OK");
                    PickerSecondi.Unfocus();
                    PickerMinuti.Unfocus();
                    PickerOre.Unfocus();
                });
            }
            else
            {
                Delegate.SetDuration(sec);
            }

        }

        /// <summary>
        /// Makes exactly one colour in the shared ClessidraApp.Colori list Checked, chosen by the
        /// stored colour id, and then binds the list to the view.
        /// </summary>
        void InitColors()
        {
            foreach (ClessidraColore c in ClessidraApp.Colori)
                c.Checked = false;

            // The stored value is a colour id, not a list position, so it is turned into an index
            // through ClessidraApp.IndexFromId.
            int lastId = (int)Application.Current.Properties["clessidra_color"];
            ClessidraApp.Colori[ClessidraApp.IndexFromId(lastId)].Checked = true;

            Colori.ItemsSource = ClessidraApp.Colori;

            Colori.Scrolled += Colori_Scrolled;
            Colori.ChildAdded += Colori_ChildAdded;
        }

        void Colori_ChildAdded(object sender, ElementEventArgs e)
        {

        }

        /// <summary>
        /// Dims each scroll indicator to 0.3 when its end of the colour list is visible and shows
        /// it at full opacity otherwise.
        /// </summary>
        void Colori_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            if (e.FirstVisibleItemIndex <= 0)
            {

                ColoriLeft.Opacity = 0.3;
            }
            else {
                ColoriLeft.Opacity = 1;
            }



            // The right indicator is dimmed once the last item, at index Count - 1, is visible.
            if (e.LastVisibleItemIndex >= (ClessidraApp.Colori.Count - 1)) {
                ColoriRight.Opacity = 0.3;
            } else {
                ColoriRight.Opacity = 1;
            }
        }

        /// <summary>
        /// The sender is the tapped item's StackLayout. Its BindingContext is the ClessidraColore
        /// that the row shows.
        /// </summary>
        void SelectColore(object sender, EventArgs e)
        {
            ClessidraColore c = (sender as StackLayout).BindingContext as ClessidraColore;

            // All colours are cleared before one is set, so only one stays Checked in the shared
            // list.
            foreach (ClessidraColore i in ClessidraApp.Colori)
                i.Checked = false;

            c.Checked = true;
            Delegate.SetColor(c);
        }


        void Back(System.Object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }
        void Info(object sender, System.EventArgs e)
        {
            ClessidraInfo newpage = new ClessidraInfo(Sezione.Clessidra2);
            Navigation.PushAsync(newpage);
        }

        /// <summary>
        /// Focusing a picker opens its selection UI, so tapping the settings row edits the value
        /// without the picker being shown.
        /// </summary>
        void SettingsSuono(object sender, System.EventArgs e)
        {
            Suono.Focus();
        }

        void SettingsOre(object sender, System.EventArgs e)
        {
            PickerOre.Focus();
        }

        void SettingsMinuti(object sender, System.EventArgs e)
        {
            PickerMinuti.Focus();
        }

        void SettingsSecondi(object sender, System.EventArgs e)
        {
            PickerSecondi.Focus();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            Device.BeginInvokeOnMainThread(() =>
            {

            });
        }
    }
}
