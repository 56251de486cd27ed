/*
 * Runs a timed clap challenge: a three-second countdown, then claps reported by the "TAP_DETECTED"
 * message are counted for a chosen number of seconds, and the best count for each duration is
 * kept. UpdateStatus is a four-state machine moved one step per call by the action button, the two
 * one-second timers and OnDisappearing. The timer callbacks run off the main thread and hand
 * drawing and state changes back to it. The duration ("battitempo_durata", default 10) and the
 * records live in Application.Properties, which BattitempoSettingsPage shares. Two SkiaSharp
 * canvases draw the count and the remaining seconds from the page's shared fields.
 */
using Plugin.SimpleAudioPlayer;
using Plugin.Settings;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages.Gioca.Battitempo
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class BattitempoPage : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// LoadSoundBomba and LoadSoundCounter create these once per page. The explosion plays when
        /// a run times out, and the countdown sound plays during the 3-2-1.
        /// </summary>
        ISimpleAudioPlayer BombaPlayer;
        ISimpleAudioPlayer CounterPlayer;

        /// <summary>
        /// Seconds of the current run counted by timer. The time canvas shows the duration minus
        /// this, so it is reset to 0 whenever a run starts or the page goes back to idle.
        /// </summary>
        int Elapsed = 0;
        /// <summary>
        /// Claps in the current run, incremented by the TAP_DETECTED handler. It is drawn in the
        /// dial and compared with the stored record when time runs out.
        /// </summary>
        int TapCount = 0;

        /// <summary>
        /// timer drives the run and countdown_timer the 3-2-1 before it, both ticking once a
        /// second. Both raise Elapsed on a thread-pool thread, so their handlers pass UI work
        /// through Device.BeginInvokeOnMainThread.
        /// </summary>
        System.Timers.Timer timer;
        System.Timers.Timer countdown_timer;

        /// <summary>
        /// INotifyPropertyChanged implementation
        /// </summary>
        public event PropertyChangedEventHandler CustomPropertyChanged;
        /// <summary>
        /// Raises CustomPropertyChanged with the caller's member name and swallows any exception a
        /// handler throws. The Record properties notify through OnPropertyChanged instead.
        /// </summary>
        void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (CustomPropertyChanged != null)
            {
                try
                {
                    CustomPropertyChanged(this,
                    new PropertyChangedEventArgs(propertyName));
                } catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Best clap count for 10-second runs, stored as a string under "record_10". It reads "--"
        /// while none is stored, which SetRecord parses as 0. Setting it persists the properties
        /// and notifies bindings. Record30 and Record60 work the same way for their durations.
        /// </summary>
        public string Record10
        {
            get
            {
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("record_10"))
                    return Xamarin.Forms.Application.Current.Properties["record_10"].ToString();
                else
                    return "--";
            }
            set
            {
                Xamarin.Forms.Application.Current.Properties["record_10"] = value;
                Xamarin.Forms.Application.Current.SavePropertiesAsync();
                OnPropertyChanged(nameof(Record10));
            }
        }
        public string Record30
        {
            get
            {
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("record_30"))
                    return Xamarin.Forms.Application.Current.Properties["record_30"].ToString();
                else
                    return "--";
            }
            set
            {
                Xamarin.Forms.Application.Current.Properties["record_30"] = value;
                Xamarin.Forms.Application.Current.SavePropertiesAsync();
                OnPropertyChanged(nameof(Record30));
            }
        }
        public string Record60
        {
            get
            {
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("record_60"))
                    return Xamarin.Forms.Application.Current.Properties["record_60"].ToString();
                else
                    return "--";
            }
            set
            {
                Xamarin.Forms.Application.Current.Properties["record_60"] = value;
                Xamarin.Forms.Application.Current.SavePropertiesAsync();
                OnPropertyChanged(nameof(Record60));
            }
        }

        Color ColorBlue0 = Color.FromHex("#71BDF8");
        Color ColorBlue1 = Color.FromHex("#3B78AB");
        Color ColorBlueTxt = Color.FromHex("#80C5F8");

        Color ColorGreen0 = Color.FromHex("#EFFD84");
        Color ColorGreen1 = Color.FromHex("#93A137");
        Color ColorGreenTxt = Color.FromHex("#B9CB45");

        Color ColorRed0 = Color.FromHex("#CF2D29");
        Color ColorRed1 = Color.FromHex("#851F1F");
        Color ColorRedTxt = Color.FromHex("#D02D29");

        /// <summary>
        /// It starts at Ready so that the constructor's UpdateStatus call takes the Ready branch
        /// and moves the page to idle (Stopped, "START").
        /// </summary>
        RecordStatus Status = RecordStatus.Ready;

        int countdown = 3;

        /// <summary>
        /// Meanings as UpdateStatus and the paint colours use them: Stopped is idle before a run
        /// (green, "START"), CountDown is the 3-2-1 (red), Started is counting claps (red), and
        /// Ready is a finished run showing its count (blue, "NUOVA SFIDA"). Each UpdateStatus call
        /// moves Stopped → CountDown → Started → Ready → Stopped. A press during CountDown goes
        /// through Ready back to Stopped.
        /// </summary>
        enum RecordStatus
        {
            Stopped,
            Ready,
            Started,
            CountDown,

        }

        public BattitempoPage()
        {
            InitializeComponent();
            LoadSoundBomba();
            LoadSoundCounter();
            BindingContext = this;
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

            // Only the key's presence matters; Button_Clicked stores it when the user asks not to
            // see the alert again. Without the key, the game, gear and bomb stay hidden until the
            // alert is dismissed.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("battitempo_hide_alert"))
            {
                Gioco.IsVisible = true;
                Alert.IsVisible = false;
                Gear.IsVisible = true;
                Bomb.IsVisible = true;
            }
            else
            {
                Gioco.IsVisible = false;
                Alert.IsVisible = true;
                Gear.IsVisible = false;
                Bomb.IsVisible = false;
            }

            OnPropertyChanged(nameof(Record10));
            OnPropertyChanged(nameof(Record30));
            OnPropertyChanged(nameof(Record60));

            // With Status at Ready, this puts the page in idle: "START", Status Stopped, counts
            // zeroed.
            UpdateStatus();
        }

        /// <summary>
        /// Returns at once if the permission is granted. On iOS a denied permission cannot be asked
        /// for again, so it only tells the user to enable it in settings and returns Denied.
        /// Otherwise it explains the need when the platform asks for a rationale, then requests.
        /// Callers go on only on Granted.
        /// </summary>
        public async Task<PermissionStatus> CheckAndRequestMicrophonePermission()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.Microphone>();

            if (status == PermissionStatus.Granted)
                return status;

            if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // Prompt the user to turn on in settings
                // On iOS once a permission has been denied it may not be requested again from the application
                await DisplayAlert("Attenzione", "Abilitare i permessi per accedere al microfono nelle impostazioni del telefono", "Ok");
                return status;
            }

            if (Permissions.ShouldShowRationale<Permissions.Microphone>())
            {
                // Prompt the user with additional information as to why the permission is needed
                await DisplayAlert("Attenzione", "Ho bisogno di accedere al microfono per contare i battiti", "Ok");
            }

            status = await Permissions.RequestAsync<Permissions.Microphone>();

            return status;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Raised on every appearance so that bindings re-read the stored records.
            OnPropertyChanged(nameof(Record10));
            OnPropertyChanged(nameof(Record30));
            OnPropertyChanged(nameof(Record60));

            // MessagingCenter runs this on the sender's thread, which for the Android TapHelper is
            // its background listening thread, so only the redraw is moved to the main thread.
            // OnDisappearing drops the subscription, so claps count only while the page is shown.
            MessagingCenter.Subscribe<Object>(this, "TAP_DETECTED", (obj) =>
            {
                System.Console.WriteLine("TAP");
                TapCount++;

                Device.BeginInvokeOnMainThread(() =>
                {
                    CanvasTap.InvalidateSurface();
                });
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<Object>(this, "TAP_DETECTED");
            countdown_timer?.Stop();
            // Stops any countdown, then forces Started so that UpdateStatus stops the listener and
            // the run timer and leaves the page on Ready. This also happens when Settings or Info
            // is pushed on top.
            Status = RecordStatus.Started;
            UpdateStatus();
        }

        /// <summary>
        /// Draws the dial with colours chosen by Status. Its centre shows the countdown digit
        /// during CountDown and TapCount otherwise.
        /// </summary>
        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;

            canvas.Clear();

            // Center of the canvas
            SKPoint center = new SKPoint(info.Width / 2f, info.Height / 2f);

            Color startColor;
            Color endColor;
            Color centerColor;

            switch (Status)
            {
                case RecordStatus.Stopped:
                    startColor = ColorGreen0;
                    endColor = ColorGreen1;
                    centerColor = ColorGreenTxt;
                    break;
                case RecordStatus.Ready:
                    startColor = ColorBlue0;
                    endColor = ColorBlue1;
                    centerColor = ColorBlueTxt;
                    break;
                case RecordStatus.Started:
                    startColor = ColorRed0;
                    endColor = ColorRed1;
                    centerColor = ColorRedTxt;
                    break;
                default:
                    startColor = ColorRed0;
                    endColor = ColorRed1;
                    centerColor = ColorRedTxt;
                    break;
            }

            // Shadow size and inset shared by all three circles, set in the first block.
            float radius = 0;

            // Circle
            using (SKPaint paint = new SKPaint())
            {
                // Example for a 400×600 canvas: half the smaller side is 200 and radius is 5% of
                // it, 10. The outer gradient disc therefore has radius 190 and a shadow blur of 5.
                float circle_width = info.Width > info.Height ? info.Height / 2f : info.Width / 2f;

                paint.Style = SKPaintStyle.Fill;
                paint.Color = Color.FromHex("CF2D29").ToSKColor();
                paint.StrokeWidth = 5;

                paint.Shader = SKShader.CreateLinearGradient(
                                                        new SKPoint(info.Width / 2f, 0),
                                                        new SKPoint(info.Width / 2f, info.Height),
                                                        new[] { startColor.ToSKColor(), endColor.ToSKColor() },
                                                        new float[] { 0, 1 },
                                                        SKShaderTileMode.Clamp);

                SKColor color = new SKColor(0, 0, 0, 150);

                radius = circle_width / 100 * 5;

                paint.ImageFilter = SKImageFilter.CreateDropShadow(0, 0, radius / 2, radius / 2, color);

                circle_width = circle_width - radius;

                canvas.DrawCircle(center, circle_width, paint);
            }

            // Border circle
            using (SKPaint paint = new SKPaint())
            {
                paint.Style = SKPaintStyle.Fill;
                paint.Color = Color.FromHex("CF2D29").ToSKColor();
                paint.StrokeWidth = 5;
                paint.Shader = SKShader.CreateLinearGradient(
                                                        new SKPoint(info.Width / 2f, 0),
                                                        new SKPoint(info.Width / 2f, info.Height),
                                                        new[] { endColor.ToSKColor(), startColor.ToSKColor() },
                                                        new float[] { 0, 1 },
                                                        SKShaderTileMode.Clamp);

                // 85% of the half side minus the same inset: 170 − 10 = 160 in the example, drawn
                // with the gradient reversed.
                float circle_width_border = info.Width > info.Height ? info.Height / 2f / 100 * 85 : info.Width / 2f / 100 * 85;

                circle_width_border = circle_width_border - radius;

                canvas.DrawCircle(center, circle_width_border, paint);
            }

            // Inner circle
            using (SKPaint paint = new SKPaint())
            {
                paint.Style = SKPaintStyle.Fill;
                paint.Color = Color.White.ToSKColor();
                paint.StrokeWidth = 5;

                // 82% minus the inset gives 164 − 10 = 154, which leaves a 6-pixel ring of
                // reversed gradient around the white centre.
                float circle_width_yellow = info.Width > info.Height ? info.Height / 2f / 100 * 82 : info.Width / 2f / 100 * 82;

                circle_width_yellow = circle_width_yellow - radius;

                canvas.DrawCircle(center, circle_width_yellow, paint);
            }

            // Text
            using (SKPaint paint = new SKPaint())
            {
                // Specify the text size based on the width of the canvas
                float textSize = info.Width > info.Height ? info.Height / 2f / 1.5f : info.Width / 2f / 1.5f;
                // The size is the half side divided by 1.5 (133 in the example). The baseline is
                // lowered by textSize/3.8, about 35, so the digits sit near the vertical centre.
                paint.TextSize = textSize;
                paint.IsAntialias = true;

                paint.Color = centerColor.ToSKColor();
                paint.IsStroke = false;

                // Text align is stored as part of the paint
                paint.TextAlign = SKTextAlign.Center;
                paint.Typeface = GetTypeface();

                // And draw the text.
                canvas.DrawText(Status == RecordStatus.CountDown ? countdown.ToString() : TapCount.ToString(), info.Width / 2f, info.Height / 2f + (textSize / 3.8f), paint);
            }
        }

        /// <summary>
        /// Draws the remaining seconds, duration minus Elapsed, at half the smaller side in size.
        /// While idle or counting down, Elapsed is 0 and the full duration shows; after a timed-out
        /// run it shows 0.
        /// </summary>
        void OnCanvasViewPaintSurfaceTime(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;

            canvas.Clear();

            // Text
            using (SKPaint paint = new SKPaint())
            {
                // Specify the text size based on the width of the canvas
                float textSize = info.Width > info.Height ? info.Height / 2f : info.Width / 2f;
                paint.TextSize = textSize;
                paint.IsAntialias = true;

                paint.Color = Color.White.ToSKColor();
                paint.IsStroke = false;

                // Text align is stored as part of the paint
                paint.TextAlign = SKTextAlign.Center;
                paint.Typeface = GetTypeface();

                int durata = 0;

                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("battitempo_durata"))
                {
                    // BattitempoSettingsPage stores an int here, which this cast relies on. A
                    // missing key means 10, as in Timer_Elapsed and SetRecord.
                    durata = (int)Xamarin.Forms.Application.Current.Properties["battitempo_durata"];
                }
                else
                    durata = 10;

                System.Console.WriteLine(" * " + (durata - Elapsed).ToString());
                // And draw the text.
                canvas.DrawText((durata - Elapsed).ToString(), (info.Width / 2.2f), (info.Height / 1.81f), paint);
            }
        }

        /// <summary>
        /// The player is created and loaded only while BombaPlayer is null. The volume of 0.5 is
        /// raised to 1 before each play in Timer_Elapsed.
        /// </summary>
        void LoadSoundBomba()
        {
            Stream stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("caltarix.Sounds.Esplosione.wav");

            if (BombaPlayer == null)
            {
                BombaPlayer = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
                BombaPlayer.Load(stream);
                BombaPlayer.Loop = false;
                BombaPlayer.Volume = 0.5;
            }
        }

        void LoadSoundCounter()
        {
            Stream stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("caltarix.Sounds.Audio-Countdown.wav");

            if (CounterPlayer == null)
            {
                CounterPlayer = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
                CounterPlayer.Load(stream);
                CounterPlayer.Loop = false;
                CounterPlayer.Volume = 1;
            }
        }

        /// <summary>
        /// Opens the embedded font anew on each call, so every paint pass loads it. Returns null if
        /// the resource is missing.
        /// </summary>
        public SKTypeface GetTypeface()
        {
            var fontStream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("caltarix.Font.Nunito_Black.ttf");
            if (fontStream != null)
                return SKTypeface.FromStream(fontStream);
            return null;
        }

        void Back(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        void Info(object sender, EventArgs e)
        {
            var page = new InfoPage(Sezione.Battito);
            Navigation.PushAsync(page);
        }

        /// <summary>
        /// Dismisses the intro alert. A checked box stores "battitempo_hide_alert" so later visits
        /// skip the alert; an unchecked box removes the key.
        /// </summary>
        async void Button_Clicked(object sender, EventArgs e)
        {
            Alert.IsVisible = false;
            Gioco.IsVisible = true;
            Gear.IsVisible = true;
            Bomb.IsVisible = true;

            if (Check.IsChecked)
                Xamarin.Forms.Application.Current.Properties["battitempo_hide_alert"] = "";
            else
                Xamarin.Forms.Application.Current.Properties.Remove("battitempo_hide_alert");

            await Xamarin.Forms.Application.Current.SavePropertiesAsync();
        }

        void Settings(object sender, EventArgs e)
        {
            var page = new BattitempoSettingsPage();
            Navigation.PushAsync(page);
        }

        /// <summary>
        /// The permission is checked on every press, stop presses included. On anything but
        /// Granted, the press does nothing.
        /// </summary>
        async void Action_Clicked(object sender, EventArgs e)
        {
            var status = await CheckAndRequestMicrophonePermission();

            if (status != PermissionStatus.Granted)
                return;

            UpdateStatus();
        }

        void UpdateStatus()
        {
            // Sets labels and images, so it must run on the main thread. The timer callbacks reach
            // it through BeginInvokeOnMainThread.
            switch (Status)
            {
                // Idle → countdown. It resets the run and replaces any earlier countdown timer,
                // detaching its handler so an old timer cannot tick into this run. It then
                // restarts the countdown sound from the beginning.
                case RecordStatus.Stopped:
                    ActionText.Text = "STOP";
                    ActionImage.Source = "stop";
                    Status = RecordStatus.CountDown;
                    TapCount = 0;
                    Elapsed = 0;

                    if (countdown_timer != null)
                    {
                        countdown_timer.Stop();
                        countdown_timer.Elapsed -= Countdown_Elapsed;
                        countdown_timer = null;
                    }

                    countdown = 3;

                    countdown_timer = new System.Timers.Timer(1000);
                    countdown_timer.Elapsed += Countdown_Elapsed;
                    countdown_timer.Start();

                    CounterPlayer.Stop();
                    CounterPlayer.Seek(0);
                    CounterPlayer.Volume = 1;
                    CounterPlayer.Play();

                    CanvasTap.InvalidateSurface();

                    break;

                case RecordStatus.CountDown:

                    // A press while digits still show cancels the countdown: the countdown timer
                    // is dropped and the page goes through Ready back to idle. With countdown at
                    // 0, the run starts instead.
                    if (countdown > 0)
                    {
                        if (countdown_timer != null)
                        {
                            countdown_timer.Stop();
                            countdown_timer.Elapsed -= Countdown_Elapsed;
                            countdown_timer = null;
                        }
                        Status = RecordStatus.Ready;
                        UpdateStatus();
                        return;
                    }

                    ActionText.Text = "STOP";
                    ActionImage.Source = "stop";
                    Status = RecordStatus.Started;
                    TapCount = 0;
                    Elapsed = 0;

                    if (timer != null)
                    {
                        timer.Stop();
                        timer.Elapsed -= Timer_Elapsed;
                        timer = null;
                    }

                    // Any earlier run timer is replaced the same way before the clap listener
                    // starts. Each tick is one second of the run.
                    timer = new System.Timers.Timer(1000);
                    timer.Elapsed += Timer_Elapsed;
                    timer.Start();

                    CanvasTap.InvalidateSurface();

                    DependencyService.Get<caltarix.Common.ITapHelper>().Start();

                    break;

                // Ends a run, whether by press, timeout or leaving the page. It stops the listener
                // and the run timer, and TapCount stays on the dial as the result.
                case RecordStatus.Started:
                    DependencyService.Get<caltarix.Common.ITapHelper>().Stop();
                    ActionText.Text = "NUOVA SFIDA";
                    ActionImage.Source = null;
                    Status = RecordStatus.Ready;

                    timer?.Stop();

                    CanvasTap.InvalidateSurface();

                    break;

                // Result → idle: zeroes the counts and redraws both canvases, so the dial shows 0
                // and the time shows the full duration.
                case RecordStatus.Ready:
                    DependencyService.Get<caltarix.Common.ITapHelper>().Stop();
                    ActionText.Text = "START";
                    ActionImage.Source = "play_symbol";
                    Status = RecordStatus.Stopped;

                    TapCount = 0;
                    Elapsed = 0;

                    timer?.Stop();

                    CanvasTap.InvalidateSurface();
                    Seconds.InvalidateSurface();

                    break;
            }
        }

        /// <summary>
        /// For duration 10, ticks 1–9 only redraw the time, showing 9 down to 1. Tick 10 reaches 0,
        /// stops the timer and ends the run.
        /// </summary>
        void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Elapsed++;

            int durata = 0;

            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("battitempo_durata"))
            {
                durata = (int)Xamarin.Forms.Application.Current.Properties["battitempo_durata"];
            }
            else
                durata = 10;

            if ((durata - Elapsed) <= 0)
            {
                timer.Stop();
                // Set so that the UpdateStatus queued below takes the Started branch and ends the
                // run.
                Status = RecordStatus.Started;
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Checks the record, ends the run, redraws the time at 0 and plays the
                    // explosion from the start at full volume.
                    SetRecord();
                    UpdateStatus();
                    Seconds.InvalidateSurface();
                    BombaPlayer.Stop();
                    BombaPlayer.Seek(0);
                    BombaPlayer.Volume = 1;
                    BombaPlayer.Play();
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Seconds.InvalidateSurface();
                });
            }
        }

        /// <summary>
        /// Starting from 3, ticks leave 2, 1, then 0, so the dial shows 3, 2, 1. At 0 the timer
        /// stops, and the run starts on the main thread.
        /// </summary>
        void Countdown_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            countdown--;

            if (countdown <= 0)
            {
                countdown_timer.Stop();
                // Set again so that UpdateStatus sees CountDown with countdown at 0 and starts the
                // run.
                Status = RecordStatus.CountDown;
                Device.BeginInvokeOnMainThread(() =>
                {
                    CounterPlayer.Stop();
                    UpdateStatus();
                    CanvasTap.InvalidateSurface();
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CanvasTap.InvalidateSurface();
                });
            }
        }

        /// <summary>
        /// Only durations 10, 30 and 60 have records; any other stored value records nothing. A
        /// missing record reads "--", which fails to parse and leaves 0, so the first run with at
        /// least one clap sets it. A tie does not replace the record.
        /// </summary>
        void SetRecord()
        {
            int durata = 0;

            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("battitempo_durata"))
            {
                durata = (int)Xamarin.Forms.Application.Current.Properties["battitempo_durata"];
            }
            else
                durata = 10;

            int record = 0;


            switch (durata)
            {
                case 10:
                    record = 0;
                    int.TryParse(Record10, out record);
                    if (TapCount > record)
                    {
                        Record10 = TapCount.ToString();
                    }
                    break;
                case 30:
                    record = 0;
                    int.TryParse(Record30, out record);
                    if (TapCount > record)
                    {
                        Record30 = TapCount.ToString();
                    }
                    break;
                case 60:
                    record = 0;
                    int.TryParse(Record60, out record);
                    if (TapCount > record)
                    {
                        Record60 = TapCount.ToString();
                    }
                    break;
            }
        }

    }
}
