/*
 * Shows the saved message full screen, in landscape, with the font and colours that MessaggioPage
 * persisted through ISaveAndLoad. Construction reads the font and colour files. OnAppearing then
 * loads the message text after a short delay and scales it to fit TestoContainer. Tapping the text
 * toggles blinking, which swaps the text and background colours every second. Rotating back to
 * portrait raises OnOrientationChanged, which stops blinking and dismisses this modal page.
 */
using System;
using caltarix.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace caltarix.Pages
{
    public partial class MessaggioFullScreen : ContentPage
    {
        /// <summary>
        /// Blinking is the on/off switch that ShouldBlink checks on each tick. BlinkTimer numbers
        /// each started timer so that only the most recent one keeps running.
        /// </summary>
        bool Blinking = false;
        int BlinkTimer = 0;
        /// <summary>
        /// These are defaults, replaced in the constructor when a saved hex colour exists; the
        /// blink logic swaps these two values.
        /// </summary>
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
        protected override async void OnSizeAllocated(double width, double height)
        {
            // Both flags are computed from the previous size before it is overwritten. The event
            // fires only when the width actually differs and the stored width is not -1. Vertical
            // is reported when width < height, for example 400x800.
            var orientationChanged = _width != width;
            var initialized = !_width.Equals(-1);
            base.OnSizeAllocated(width, height);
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

        public MessaggioFullScreen()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            this.OnOrientationChanged += DeviceRotated;

            FontIos = DependencyService.Get<ISaveAndLoad>().LoadText(FileHelper.FONT_FILE_IOS);
            FontAndroid = DependencyService.Get<ISaveAndLoad>().LoadText(FileHelper.FONT_FILE_ANDROID);

            // Only an empty iOS font string skips this block. The Android value is split on '#',
            // so "LuckiestGuyRegular.ttf#LuckiestGuy-Regular" gives FontFile
            // "LuckiestGuyRegular.ttf".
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
            // An empty result keeps the default colour; a non-empty one must be a hex string
            // accepted by Color.FromHex.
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


        /// <summary>
        /// Trace: the first tap sets Blinking and BlinkTimer=1, and timer 1 ticks every second. The
        /// second tap clears Blinking, so timer 1's next tick restores the colours and stops. If a
        /// third tap comes before that tick, BlinkTimer becomes 2. Timer 1 then fails timer ==
        /// BlinkTimer and stops without touching the colours, while timer 2 carries on.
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
        /// The current background colour decides the phase: if it equals BGColor, the two colours
        /// are inverted, otherwise they are restored. Returning true keeps Device.StartTimer
        /// repeating; false ends it after the normal colours are put back.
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
        /// Returning to portrait stops the blink loop on its next tick and closes this modal page.
        /// Landscape needs no action, since this page is already shown that way.
        /// </summary>
        public void DeviceRotated(System.Object s, PageOrientationEventArgs e)
        {
            switch (e.Orientation)
            {
                case PageOrientation.Horizontal:
                    break;
                case PageOrientation.Vertical:
                    Blinking = false;
                    Navigation.PopModalAsync();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            SetText();
        }

        private void SetText()
        {
            Testo.IsVisible = false;

            // The label is hidden while the delay runs off the main thread. The message is then
            // loaded and fitted on the main thread, using the container size as it stands at that
            // moment. An empty saved message falls back to "CALTARIX".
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
                    Testo.TextFitToContainer((int)TestoContainer.Width, (int)TestoContainer.Height, Orientation.Landscape);


                    Testo.IsVisible = true;
                });


            }).ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
