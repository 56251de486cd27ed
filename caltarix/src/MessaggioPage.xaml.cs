/*
 * Main message screen: shows the saved text in the chosen font and colours, blinks it on tap or on
 * shake, and opens the full-screen view when the device turns to landscape. The page implements
 * IMessaggio and IMessaggioFont, so MessaggioSettings and FontPage can change its colours, text,
 * font and shake setting directly. Font choices are also saved through ISaveAndLoad, which is
 * where MessaggioFullScreen reads them back. Text is reloaded from the message file every time the
 * page appears. Settings and Info hide the label first, so it stays hidden until that reload.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using caltarix.Common;
using Plugin.GoogleAnalytics;
using Xamarin.Essentials;

namespace caltarix.Pages
{
    public partial class MessaggioPage : ContentPage, IMessaggio, IMessaggioFont, ShakeHelper.IShake
    {
        bool Blinking = false;
        int BlinkTimer = 0;
        Color TextColor = Color.Black;
        Color BGColor = Color.White;
        string FontIos = "LuckiestGuy-Regular";
        string FontAndroid = "LuckiestGuyRegular.ttf#LuckiestGuy-Regular";
        public event EventHandler<PageOrientationEventArgs> OnOrientationChanged = delegate { };

        double _width, _height;
        void Init()
        {
            _width = this.Width;
            _height = this.Height;
        }
        /// <summary>
        /// Size changes are tracked only when the app root is a NavigationPage whose first page is
        /// MainPage and whose selected tab is a NavigationPage currently showing a MessaggioPage.
        /// Resizes on other tabs therefore never push the full-screen view.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            var currentPage = Application.Current.MainPage;
            if(currentPage is NavigationPage rootNav)
            {
                var mainPage = rootNav.Navigation.NavigationStack.First();
                if(mainPage is MainPage tabs )
                {
                    var tab = tabs.CurrentPage as NavigationPage;

                    if (tab != null && tab.CurrentPage is MessaggioPage)
                    {
                        // Same rule as the full-screen page: the event fires only on a real width
                        // change and only when the stored width is not -1.
                        var orientationChanged = _width != width;
                        var initialized = !_width.Equals(-1);
                        if (_width.Equals(width) && _height.Equals(height))
                        {
                            return;
                        }
                        _width = width;
                        _height = height;
                        if (!initialized) return;
                        if (!orientationChanged) return;
                        OnOrientationChanged(this, new PageOrientationEventArgs(width < height ? PageOrientation.Vertical : PageOrientation.Horizontal));
                    }
                }
            }
        }

        public MessaggioPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            this.OnOrientationChanged += DeviceRotated;

            FontIos = DependencyService.Get<ISaveAndLoad>().LoadText(FileHelper.FONT_FILE_IOS);
            FontAndroid = DependencyService.Get<ISaveAndLoad>().LoadText(FileHelper.FONT_FILE_ANDROID);

            // Applies the font saved by an earlier SetFont call; when no iOS font is stored, the
            // font set in XAML stays in use.
            if (FontIos != "")
            {
                char delimiter = '#';
                String[] fontParts = FontAndroid.Split(delimiter);

                Testo.FontFile = fontParts[0];
                Testo.FontFamily = FontIos;
                iOSFont.Value = FontIos;
                AndroidFont.Value = FontAndroid;
            }


            string textcolor = DependencyService.Get<ISaveAndLoad>().LoadText(FileHelper.COLORE_TESTO_FILE);
            if (textcolor != "")
            {
                TextColor = Color.FromHex(textcolor);
            }
            Testo.TextColor = TextColor;

            string bgcolor = DependencyService.Get<ISaveAndLoad>().LoadText(FileHelper.COLORE_SFONDO_FILE);
            if (bgcolor != "")
            {
                BGColor = Color.FromHex(bgcolor);
            }

            Testo.BackgroundColor = BGColor;



            TapGestureRecognizer recognizer = new TapGestureRecognizer();
            recognizer.Tapped += (s, e) =>
            {
                Blink();
            };

            Testo.GestureRecognizers.Add(recognizer);
        }
        void Back(System.Object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }


        void Info(System.Object sender, System.EventArgs e)
        {
            InfoPage infoPage = new InfoPage(Sezione.Messaggio);

            Navigation.PushAsync(infoPage);
            Testo.IsVisible = false;
        }


        /// <summary>
        /// Storing the colour in the field as well as on the label matters, because blinking and
        /// MessaggioSettings read the fields rather than the label.
        /// </summary>
        void IMessaggio.SetColore(Color c)
        {
            TextColor = c;
            Testo.TextColor = c;
        }

        void IMessaggio.SetColoreSfondo(Color c)
        {
            BGColor = c;
            Testo.BackgroundColor = c;
        }

        /// <summary>
        /// Saves both names so that MessaggioFullScreen and later instances of this page pick them
        /// up in their constructors. The part before '#' becomes FontFile: "Roboto-Regular" with
        /// "RobotoRegular.ttf#Roboto-Regular" sets FontFile "RobotoRegular.ttf".
        /// </summary>
        void IMessaggioFont.SetFont(string ios, string android)
        {
            FontIos = ios;
            FontAndroid = android;
            DependencyService.Get<ISaveAndLoad>().SaveText(FileHelper.FONT_FILE_IOS, ios);
            DependencyService.Get<ISaveAndLoad>().SaveText(FileHelper.FONT_FILE_ANDROID, android);


            char delimiter = '#';
            String[] fontParts = android.Split(delimiter);

            Testo.FontFile = fontParts[0];
            Testo.FontFamily = ios;

            iOSFont.Value = ios;
            AndroidFont.Value = android;
        }

        void IMessaggio.SetTesto(string t)
        {
            Testo.Text = t;
        }

        void Settings(System.Object sender, System.EventArgs e)
        {
            // This page is passed twice, as the IMessaggio and the IMessaggioFont receiver, along
            // with the current text, shake flag, colours and font pair. The label stays hidden
            // until OnAppearing reloads it.
            Navigation.PushAsync(new MessaggioSettings(this, this, Testo.Text, ShakeEnabled, TextColor, BGColor, FontIos, FontAndroid));

            Testo.IsVisible = false;
        }


        /// <summary>
        /// Works like the full-screen version: a tap or a shake toggles Blinking, and each start
        /// increments BlinkTimer so an earlier timer stops on its next tick.
        /// </summary>
        void Blink()
        {
            if (Blinking == true)
            {
                Blinking = false;
                return;
            }

            Blinking = true;

            int timer = ++BlinkTimer;
            Device.StartTimer(new TimeSpan(0, 0, 0, 0, 1000), () => timer == BlinkTimer && ShouldBlink());
        }

        /// <summary>
        /// Compares the label's background with BGColor to decide whether to invert or restore the
        /// colours. Returning false ends the timer with the normal colours back in place.
        /// </summary>
        bool ShouldBlink()
        {
            if (Blinking == true)
            {
                if (Testo.BackgroundColor == BGColor)
                {
                    Testo.BackgroundColor = TextColor;
                    Testo.TextColor = BGColor;
                }
                else
                {
                    Testo.BackgroundColor = BGColor;
                    Testo.TextColor = TextColor;
                }
                return true;
            }
            else
            {
                Testo.BackgroundColor = BGColor;
                Testo.TextColor = TextColor;
                return false;
            }

        }

        /// <summary>
        /// On by default; MessaggioSettings can change it through SetShake. When it is off, shakes
        /// are ignored and taps still toggle blinking.
        /// </summary>
        bool ShakeEnabled = true;
        
        /// <summary>
        /// Called by ShakeHelper when a shake is detected; each shake toggles blinking exactly as a
        /// tap would.
        /// </summary>
        void ShakeHelper.IShake.Shaking()
        {
            if (ShakeEnabled)
            {
                Blink();
            }
        }

        void IMessaggio.SetShake(bool value)
        {
            ShakeEnabled = value;
        }

        /// <summary>
        /// Landscape hides the label and shows MessaggioFullScreen modally; that page pops itself
        /// when the device goes back to portrait. Any other orientation is ignored here.
        /// </summary>
        public virtual void DeviceRotated(System.Object s, PageOrientationEventArgs e)
        {
            switch (e.Orientation)
            {
                case PageOrientation.Horizontal:
                    Testo.IsVisible = false;
                    Navigation.PushModalAsync(new MessaggioFullScreen());
                    break;
            }
        }

        /// <summary>
        /// Runs again after returning from Settings, Info, FontPage or the full-screen view, so the
        /// label is always refilled from the saved message.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                GoogleAnalytics.Current.Tracker.SendView("Messaggio");
            }

            SetText();
        }

        /// <summary>
        /// Fits the text in portrait to TestoContainer's size, read after the 500 ms delay on the
        /// main thread. "CALTARIX" is shown when the saved message is empty.
        /// </summary>
        private void SetText()
        {
            Testo.IsVisible = false;

            Task.Run(async () =>
            {
                await Task.Delay(500);

                Device.BeginInvokeOnMainThread(() =>
                {
                    Testo.Text = DependencyService.Get<ISaveAndLoad>().LoadText(FileHelper.MESSAGGIO_FILE);

                    if (Testo.Text == "")
                    {
                        Testo.Text = "CALTARIX";
                    }

                    Testo.TextFitToContainer((int)TestoContainer.Width, (int)TestoContainer.Height, Orientation.Portrait);

                    Testo.IsVisible = true;
                });

            }).ConfigureAwait(continueOnCapturedContext: false);


        }
    }
}
