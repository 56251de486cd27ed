/*
 * Edits the last wheel in RuoteApp.Ruote: its question text, its list of answers and its color.
 * Every change is written to that wheel and saved through RuoteApp.Save at once, so the page keeps
 * no copy of its own. FillDomande rebuilds one row per answer and tags it with its index, and the
 * delete, detail and add handlers use that index to reach the same element. OnAppearing rebuilds
 * the rows so edits made on DomandaRuota show when the user returns. Back discards the wheel when
 * it is empty, or when it is incomplete and the user confirms.
 */
using caltarix.Data;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages.Gioca.Ruota
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class CreaRuota : ContentPage
    {

        int currentPage = 0;
        public ICommand TapCommand { get; private set; }
        public ICommand TapCommandDetail { get; private set; }
        public ICommand TapCommandColor { get; private set; }
        /// <summary>
        /// Finds the row whose StyleId matches the tapped index; i counts rows in step with the
        /// loop, and rows are built in element order, so i is also the element's position in
        /// Elements.
        /// </summary>
        void OnTapped(object s)
        {
            string indice = s as string;

            int i = 0;
            foreach (StackLayout voce in Domande.Children)
            {
                if (voce.StyleId == indice)
                {
                    // The break right after this removal stops the foreach before it advances over
                    // the changed collection.
                    Domande.Children.Remove(voce);

                    RuoteApp.Ruote.Last().Elements.RemoveAt(i);

                    RuoteApp.Save();

                    // Rebuilding renumbers the remaining rows: deleting "1" out of 0, 1, 2 leaves
                    // the old row "2" at position 1, and its StyleId and tap parameters must
                    // become "1".
                    FillDomande();

                    break;
                }
                i++;
            }

        }

        void OnTappedDetail(object s)
        {
            int i = Int16.Parse((string)s);
            // Opens the answer editor with the answer's current title and its index, so the editor
            // can write back to the same element.
            DomandaRuota page = new DomandaRuota(RuoteApp.Ruote.Last().Elements[i].Title, i);
            Navigation.PushAsync(page, true);

        }

        void OnTappedColor(object s)
        {
            int i = Int16.Parse((string)s);

        }



        public CreaRuota()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = this;

            TapCommand = new Command(OnTapped);
            TapCommandDetail = new Command(OnTappedDetail);
            TapCommandColor = new Command(OnTappedColor);

            Domanda.TextChanged += Domanda_TextChanged;
        }

        private void Colori_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            CreateDot();
        }

        private void Domanda_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every keystroke, so the question is saved as it is typed.
            RuoteApp.Ruote.Last().Domanda = e.NewTextValue;

            RuoteApp.Save();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Refills on each appearance, which picks up answers added or renamed on DomandaRuota.
            FillDomande();
        }


        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Resets every color and checks the one at position ColorId, so each color's Id must
            // equal its position in Colori for SelectColore's stored Id to point back at it.
            Device.BeginInvokeOnMainThread(() =>
            {

                foreach (RuotaColore item in RuoteApp.Colori)
                {
                    item.Checked = false;
                }
                RuoteApp.Colori[RuoteApp.Ruote.Last().ColorId].Checked = true;

                Colori.ItemsSource = RuoteApp.Colori;

                CreateDot();

            });
        }

        /// <summary>
        /// Draws one 8×8 round dot per color. The current carousel item's dot is red; when nothing
        /// is current yet, the first dot (index 0) is red instead.
        /// </summary>
        void CreateDot()
        {
            Dots.Children.Clear();

            int index = 0;
            foreach (RuotaColore item in RuoteApp.Colori)
            {
                Frame frame = new Frame()
                {
                    HeightRequest = 8,
                    WidthRequest = 8,
                    CornerRadius = 4,
                    Padding = 0,
                    BorderColor = Color.Transparent,
                };

                // && binds tighter than ||, so this reads: the item is current, or nothing is
                // current and this is the first dot.
                if (Colori.CurrentItem == item || Colori.CurrentItem == null && index == 0)
                {
                    frame.BackgroundColor = Color.Red;
                }
                else
                {
                    frame.BackgroundColor = Color.FromHex("#48234D98");
                }

                frame.HasShadow = false;

                frame.HorizontalOptions = LayoutOptions.Center;
                frame.VerticalOptions = LayoutOptions.Start;

                Dots.Children.Add(frame);

                index++;
            }

        }

        async void Back(System.Object sender, System.EventArgs e)
        {
            // Three outcomes: no answers and a blank question discards the wheel without asking; a
            // blank question or fewer than 2 answers asks first; otherwise the wheel is kept.
            if (RuoteApp.Ruote.Last().Elements.Count == 0 && String.IsNullOrWhiteSpace(RuoteApp.Ruote.Last().Domanda))
            {
                RuoteApp.Ruote.RemoveAt(RuoteApp.Ruote.Count - 1);

                RuoteApp.Save();

                await Navigation.PopAsync();
            }
            else if (RuoteApp.Ruote.Last().Elements.Count < 2 || String.IsNullOrWhiteSpace(RuoteApp.Ruote.Last().Domanda))
            {
                // The question is checked before the answer count, so a wheel with 1 answer and a
                // blank question gets the question message.
                if (String.IsNullOrWhiteSpace(RuoteApp.Ruote.Last().Domanda))
                {
                    bool exit = await DisplayAlert("Attenzione", "La ruota è incompleta (inserisci la domanda), vuoi tornare indietro lo stesso?", "OK", "Annulla");
                    if (exit)
                    {
                        // On OK the wheel is dropped and saved before leaving; on Annulla the user
                        // stays on the page.
                        RuoteApp.Ruote.RemoveAt(RuoteApp.Ruote.Count - 1);

                        RuoteApp.Save();

                        await Navigation.PopAsync();
                    }
                }
                else if (RuoteApp.Ruote.Last().Elements.Count < 2)
                {
                    bool exit = await DisplayAlert("Attenzione", "La ruota è incompleta (inserisci almeno 2 risposte), vuoi tornare indietro lo stesso?", "OK", "Annulla");
                    if (exit)
                    {
                        RuoteApp.Ruote.RemoveAt(RuoteApp.Ruote.Count - 1);

                        RuoteApp.Save();

                        await Navigation.PopAsync();
                    }
                }
            }
            else
            {
                // Complete wheel: only leaves the page, the wheel stays saved.
                await Navigation.PopAsync();
            }

        }


        void Info(System.Object sender, System.EventArgs e)
        {
            InfoPage page = new InfoPage(Sezione.RuotaCrea);
            Navigation.PushAsync(page);
        }

        void Add(System.Object sender, System.EventArgs e)
        {
            // Appends an empty answer and saves before opening the editor, so the editor can
            // address it by index. With 3 answers, the new one is at index 3 = Count - 1.
            RuotaItem item = new RuotaItem();
            RuoteApp.Ruote.Last().Elements.Add(item);

            RuoteApp.Save();


            // A null title tells DomandaRuota it is editing the new, empty answer.
            DomandaRuota page = new DomandaRuota(null, RuoteApp.Ruote.Last().Elements.Count - 1);
            Navigation.PushAsync(page, true);
        }

        void SelectColore(System.Object sender, System.EventArgs e)
        {
            // The tapped layout's BindingContext is the RuotaColore shown in it.
            RuotaColore colore = (sender as StackLayout).BindingContext as RuotaColore;


            foreach (RuotaColore item in RuoteApp.Colori)
            {
                item.Checked = false;
            }

            // Clears every color and checks only the chosen one, so exactly one is marked. Its Id
            // is stored on the wheel and saved at once.
            RuoteApp.Ruote.Last().ColorId = colore.Id;
            RuoteApp.Save();

            colore.Checked = true;
        }

        void FillDomande()
        {
            // Rows are rebuilt from scratch, so the index in each row's StyleId and in its tap
            // parameters always matches the element's current position.
            Domande.Children.Clear();

            for (int i = 0; i < RuoteApp.Ruote.Last().Elements.Count; i++)
            {

                TapGestureRecognizer TapDelete = new TapGestureRecognizer();
                TapDelete.Command = TapCommand;
                // The index travels as a string, because OnTapped compares it with StyleId and
                // OnTappedDetail parses it.
                TapDelete.CommandParameter = i.ToString();

                TapGestureRecognizer TapDetail = new TapGestureRecognizer();
                TapDetail.Command = TapCommandDetail;
                TapDetail.CommandParameter = i.ToString();

                StackLayout SL = new StackLayout()
                {
                    StyleId = i.ToString()
                };

                StackLayout SLR = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = 40,
                };

                Label TitoloLabel = new Label()
                {
                    TextColor = Color.FromHex("#2774A0"),
                    Text = RuoteApp.Ruote.Last().Elements[i].Title,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                TitoloLabel.SetDynamicResource(VisualElement.StyleProperty, "NunitoRegularLabel");
                // The title and the chevron share one recognizer, so tapping either opens the
                // editor.
                TitoloLabel.GestureRecognizers.Add(TapDetail);

                Image Delete = new Image()
                {
                    Source = "ruota_delete",
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0,0,10,0)
                };
                Delete.GestureRecognizers.Add(TapDelete);

                Image chev = new Image()
                {
                    Source = "icon_chevron",
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                };
                chev.GestureRecognizers.Add(TapDetail);

                SLR.Children.Add(Delete);
                SLR.Children.Add(TitoloLabel);
                SLR.Children.Add(chev);

                BoxView Divisore = new BoxView
                {
                    BackgroundColor = Color.Silver,
                    HeightRequest = 1,
                };

                SL.Children.Add(SLR);
                SL.Children.Add(Divisore);

                Domande.Children.Add(SL);

            }
        }

    }


}
