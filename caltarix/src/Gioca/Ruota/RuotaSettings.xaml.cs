/*
 * Drives the settings page for the wheels. The constructor restores the sound and fast switches
 * from Application.Current.Properties, and each later toggle writes its value back and saves. The
 * page lists the wheels in RuoteApp.Ruote and lets the user add, select or delete one. fillRuote
 * is the shared refresh used after each change: it reads the stored "selected" index, clears every
 * wheel's Selected flag, marks one wheel and rebinds the list. A selection is stored under
 * "selected" and passed on to Delegate.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using caltarix.Data;
using Xamarin.Essentials;

namespace caltarix.Pages.Gioca.Ruota
{
    public partial class RuotaSettings : ContentPage
    {
        /// <summary>
        /// Receives the chosen wheel's index; it is called directly on selection, so it must be
        /// assigned before the user picks a row.
        /// </summary>
        public RuotaDelegate Delegate;
        public RuotaSettings()
        {        
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            RuoteApp.Clean();
            if((bool)Application.Current.Properties["sound"])
            {
                SoundSwitch.IsToggled = true;
            }else{
                SoundSwitch.IsToggled = false;
            }
            if ((bool)Application.Current.Properties["fast"])
            {
                FastSwitch.IsToggled = true;
            }
            else
            {
                FastSwitch.IsToggled = false;
            }

            // Handlers are attached only after the stored values are applied, so restoring the
            // switches does not raise a write back.
            SoundSwitch.Toggled += SoundSwitch_Toggled;
            FastSwitch.Toggled += FastSwitch_Toggled;

            TapGestureRecognizer c = new TapGestureRecognizer();
            c.Tapped += (sender, e) =>
            {
                RuotaData r = new RuotaData();
                // The new wheel's id is one past the last wheel's id, e.g. a last id of 4 gives 5;
                // the list is saved before the creation page is pushed.
                r.IdRuota = RuoteApp.Ruote.Last().IdRuota + 1;
                r.ColorId = 0;
                r.Deletable = true;

                RuoteApp.Ruote.Add(r);
                RuoteApp.Save();
                CreaRuota creaRuota = new CreaRuota();

                Navigation.PushAsync(creaRuota, true);

            };

            Crea.GestureRecognizers.Add(c);


            RuoteList.ItemSelected += RuoteList_ItemSelected;

            fillRuote();


        }

        void RuoteList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this event again with no item, and this check
            // ignores that second call.
            if (RuoteList.SelectedItem != null)
            {
                Application.Current.Properties["selected"] = e.SelectedItemIndex;

                fillRuote();
                Delegate.SelectRuota(e.SelectedItemIndex);

                // Resetting the selection lets the same row be tapped again later.
                RuoteList.SelectedItem = null;

            }


        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Refreshes on every appearance, so a wheel added on the creation page shows on
            // return.
            fillRuote();
        }

        private void fillRuote()
        {
            int i = 0;

            if (Application.Current.Properties.ContainsKey("selected"))
            {
                i = (int)Application.Current.Properties["selected"];
            }
            Application.Current.SavePropertiesAsync();
            foreach (RuotaData c in RuoteApp.Ruote)
            {
                c.Selected = false;
            }
            // If the stored index is past the end, e.g. 3 when only two wheels remain, the catch
            // marks the first wheel instead.
            try
            {
                RuoteApp.Ruote[i].Selected = true;
            }
            catch (Exception)
            {
                RuoteApp.Ruote[0].Selected = true;

            }

            // Setting null first makes the ListView re-read the same collection and show the
            // changed Selected flags.
            RuoteList.ItemsSource = null;
            RuoteList.ItemsSource = RuoteApp.Ruote;

        }

        void FastSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (FastSwitch.IsToggled)
            {
                Application.Current.Properties["fast"] = true;

            } else
            {
                Application.Current.Properties["fast"] = false;
            }
            Application.Current.SavePropertiesAsync();

        }

        void SoundSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (SoundSwitch.IsToggled)
            {
                Application.Current.Properties["sound"] = true;

            } else
            {
                Application.Current.Properties["sound"] = false;
            }
            Application.Current.SavePropertiesAsync();
        }

        void Back(System.Object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }

        void Info(System.Object sender, System.EventArgs e)
        {
            InfoPage info = new InfoPage(Sezione.RuotaSettings);
            Navigation.PushAsync(info);
        }

        void Suono(System.Object sender, System.EventArgs e)
        {
        }

        void Rotazione(System.Object sender, System.EventArgs e)
        {
        }

        void Delete(System.Object sender, System.EventArgs e){
            // After a deletion the selection falls back to the first wheel.
            Application.Current.Properties["selected"] = 0;
            Application.Current.SavePropertiesAsync();
            Object o = (sender as Image).BindingContext;
            int i = 0;

            // Finds the tapped row's item by reference, counting the items before it to get its
            // index for RemoveAt.
            foreach (RuotaData q in RuoteApp.Ruote)
            {
                if (q == o)
                {
                    break;

                } else {

                    i++;
                }


            }


            RuoteApp.Ruote.RemoveAt(i);
            RuoteApp.Save();
            fillRuote();
        }
        void OnTapped(object s)
        {
        }
    }
}
