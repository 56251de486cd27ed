/*
 * Runs an animated hourglass timer. A stopwatch measures elapsed time, and a 33 ms device timer
 * turns it into a fill level and sand-stream offsets. Four SkiaSharp canvases redraw the glass,
 * the end bars and the top and bottom sand from those shared fields. Every painter maps the bounds
 * of one parsed outline path onto its view, so all shapes live in that path's coordinate space and
 * are inset by a margin of 8% of its width. Sound file, duration and colour id persist in
 * Application.Current.Properties, and the constructor fills in defaults before reading them back.
 * When elapsed time passes the duration, the alarm plays, the stopwatch resets and the settings
 * and info buttons unlock; the IClessidra members let another page change sound, colour and
 * duration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using caltarix.Data;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace caltarix.Pages.Gioca.Clessidra
{
    public partial class ClessidraPage : ContentPage, IClessidra
    {
        /// <summary>
        /// Single source of elapsed time. Pausing stops it without clearing, so Start resumes where
        /// it left off; Restart, SetDuration and the end of a run reset it.
        /// </summary>
        Stopwatch stopwatch = new Stopwatch();
        /// <summary>
        /// Cleared in OnDisappearing so the animation timer returns false on its next tick and
        /// stops.
        /// </summary>
        bool TimerRun = true;
        /// <summary>
        /// Bumped by each OnAppearing. A timer callback keeps running only while the id it captured
        /// still matches, so appearing again never leaves two timers animating.
        /// </summary>
        int TimerId = 0;

        /// <summary>
        /// Resource file name of the alarm, last passed to LoadSound.
        /// </summary>
        string CurrentSound;

        /// <summary>
        /// Milliseconds since the run began, copied from the stopwatch on each tick; drives the
        /// label and the sand level.
        /// </summary>
        double elapsed;
        /// <summary>
        /// Run length in milliseconds. The default of one minute is replaced by the stored value in
        /// the constructor and later by SetDuration.
        /// </summary>
        long duration = 60 * 1000;

        /// <summary>
        /// Height of the outline bounds less one margin at top and bottom; half of it is the
        /// distance the top sand drains over a full run.
        /// </summary>
        double TopHeight;
        /// <summary>
        /// Inset used by every shape. It also sets the grain radius (margin/6), the stream width
        /// (margin/3) and the stream's dot spacing.
        /// </summary>
        float margin;
        /// <summary>
        /// Depth of the emptied band at the top, in outline units: margin on the first tick of a
        /// run and margin + TopHeight/2 at its end.
        /// </summary>
        double TopCurrentHeight;

        /// <summary>
        /// Glass outline parsed once from SVG path data; its bounds are the coordinate frame for
        /// all drawing.
        /// </summary>
        SKPath FillPath;

        /// <summary>
        /// Fixed random grain positions, 100 per half, drawn as small circles over the sand by the
        /// top and bottom painters.
        /// </summary>
        List<Xamarin.Forms.Point> SandPointsTop = new List<Xamarin.Forms.Point>();
        List<Xamarin.Forms.Point> SandPointsBottom = new List<Xamarin.Forms.Point>();

        /// <summary>
        /// Hex colour strings for the sand shading and grains. SetColorClessidra replaces them, and
        /// the two sand canvases read them on every paint.
        /// </summary>
        string LightColor = "F2AD7D";
        string DarkColor = "C96218";
        string GrainColor = "C9FF18";

        /// <summary>
        /// Dash offset of the falling stream. It drops by 5 per tick once the stream has finished
        /// sliding in, which moves the dots along the line.
        /// </summary>
        float phase;
        /// <summary>
        /// Downward offset of the stream's line; grows by 5 per tick until it reaches TopHeight/2 -
        /// 2*margin.
        /// </summary>
        float SandStartPhase;

        /// <summary>
        /// Set when elapsed passes duration; hides the stream and makes the tick reset the
        /// stopwatch.
        /// </summary>
        bool ended = false;

        /// <summary>
        /// Builds the geometry and grain positions first, then loads the persisted settings and
        /// applies them.
        /// </summary>
        public ClessidraPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            FillPath = SKPath.ParseSvgPathData("M396.014,286c70,0,138.986,0,208.986,0c-0.019,30.976-0.625,61.966,0.138,92.923c0.573,23.284-6.733,43.401-21.789,60.409c-11.435,12.916-24.424,24.459-36.787,36.546c-5.113,4.999-10.592,9.634-15.56,14.769c-6.357,6.572-6.704,13.701-0.304,20.3c7.518,7.75,15.685,14.886,23.749,22.088c13.691,12.227,26.91,24.857,36.959,40.4c9.076,14.039,13.797,29.225,13.633,46.141c-0.311,32.139-0.058,64.282-0.039,96.424c-70,0-140,0-210,0c0-34,0-68,0-102c0.606-3.389,1.182-6.784,1.823-10.167c3.839-20.249,14.821-36.636,28.922-50.874c12.632-12.758,26.337-24.446,39.389-36.797c4.023-3.807,8.673-7.34,9.297-13.658c0.466-4.723-1.106-8.544-4.448-11.644c-10.246-9.505-20.558-18.94-30.872-28.372c-12.585-11.509-24.175-23.873-32.704-38.776c-5.755-10.057-9.693-20.751-10.395-32.467");

            margin = (float)(FillPath.Bounds.Width * 0.08);

            // Example: for an outline 200 units wide and 500 tall, margin is 16 and TopHeight is
            // 500 - 32 = 468.
            TopHeight = (FillPath.Bounds.Height - (margin * 2));

            Random r = new Random();

            // Top grains: x and y fall inside the bounds inset by twice the truncated margin, and
            // Random.Next excludes its upper limit. The y range spans the whole height, but the
            // top painter's SrcIn paint only shows grains that land on drawn sand.
            for (int i = 0; i < 100; i++)
            {
                int x = r.Next(
                    (int)FillPath.Bounds.Left + ((int)margin * 2),
                    (int)FillPath.Bounds.Width + (int)FillPath.Bounds.Left - ((int)margin * 2));

                int y = r.Next(
                    (int)FillPath.Bounds.Top + ((int)margin * 2),
                    (int)FillPath.Bounds.Height + (int)FillPath.Bounds.Top - ((int)margin * 2));

                Point point = new Point(x, y);
                SandPointsTop.Add(point);
            }

            // Bottom grains use the same x range, but y runs only from the middle of the bounds
            // plus 2*margin to the bottom inset, so they sit in the lower half.
            for (int i = 0; i < 100; i++)
            {
                int x = r.Next(
                    (int)FillPath.Bounds.Left + ((int)margin * 2),
                    (int)FillPath.Bounds.Width + (int)FillPath.Bounds.Left - ((int)margin * 2));

                int y = r.Next(
                    ((int)FillPath.Bounds.Top + ((int)FillPath.Bounds.Height / 2) + ((int)margin * 2)),
                    (int)FillPath.Bounds.Top + ((int)FillPath.Bounds.Height) - ((int)margin * 2));

                Point point = new Point(x, y);
                SandPointsBottom.Add(point);
            }

            // Defaults are stored before anything is read, so the lookups below always find their
            // keys.
            if (!Application.Current.Properties.ContainsKey("clessidra_sound"))
            {
                Application.Current.Properties["clessidra_sound"] = "Campanello.wav";
            }

            if (!Application.Current.Properties.ContainsKey("clessidra_duration"))
            {
                // Stored as a boxed long because the constructor unboxes it with a (long) cast,
                // and unboxing a boxed value of another numeric type throws.
                Application.Current.Properties["clessidra_duration"] = duration;
            }

            if (!Application.Current.Properties.ContainsKey("clessidra_color"))
            {
                // Stored as a boxed int to match the (int) cast below.
                Application.Current.Properties["clessidra_color"] = ClessidraApp.DEFAULT_ID;
            }

            Application.Current.SavePropertiesAsync();
            // Preloads the alarm so PlaySound can start it at the end of a run.
            LoadSound(Application.Current.Properties["clessidra_sound"].ToString());
            duration = (long)Application.Current.Properties["clessidra_duration"];

            // The stored value is a colour id, not an index; IndexFromId converts it before Colori
            // is indexed.
            int ColIndex = (int)Application.Current.Properties["clessidra_color"];
            caltarix.Data.ClessidraColore currcol = caltarix.Data.ClessidraApp.Colori[caltarix.Data.ClessidraApp.IndexFromId(ColIndex)];

            // Applies the chosen shading before the first paint.
            SetColorClessidra(currcol.LightColor, currcol.DarkColor, currcol.GrainColor);

			// Tapping the ImageAdv image runs Gr_Tapped.
			TapGestureRecognizer gr = new TapGestureRecognizer();
            gr.Tapped += Gr_Tapped;
            ImageAdv.GestureRecognizers.Add(gr);
        }

        /// <summary>
        /// Opens a modal AdvContentPage, choosing one address on Android and another on every other
        /// platform.
        /// </summary>
        void Gr_Tapped(object sender, EventArgs e)
        {
            string url = "";
            if (DeviceInfo.Platform == DevicePlatform.Android) {
                url = "https://ads.example/hourglass-android";
            } else {
                url = "https://ads.example/hourglass-ios";
            }

            AdvContentPage page = new AdvContentPage(new Uri(url));
            Navigation.PushModalAsync(page);
        }

        /// <summary>
        /// Set the clessidra size based on containing layout
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // h is the width fraction that makes each canvas half as wide as it is tall. With a
            // 400x800 container, h = 800*0.7/2/400 = 0.7, which gives 280 by 560. The painters
            // scale x and y separately, so this ratio sets the hourglass's proportions.
            double h = ClessidraContainer.Height * 0.7 / 2 / ClessidraContainer.Width;
            AbsoluteLayout.SetLayoutBounds(canvasViewBg, new Rectangle(0.5, 0.5, h, 0.7));
            AbsoluteLayout.SetLayoutBounds(canvasViewFgBottom, new Rectangle(0.5, 0.5, h, 0.7));
            AbsoluteLayout.SetLayoutBounds(canvasViewFgTop, new Rectangle(0.5, 0.5, h, 0.7));
            // The end bars and the buttons get a slightly larger box around the same centre: 0.1
            // wider and 0.77 tall.
            AbsoluteLayout.SetLayoutBounds(canvasViewFg, new Rectangle(0.5, 0.5, h + 0.1, 0.77));
            AbsoluteLayout.SetLayoutBounds(ButtonLayout, new Rectangle(0.5, 0.5, h + 0.1, 0.77));
        }

        /// <summary>
        /// Loads the named embedded resource under caltarix.Sounds into the shared cross-platform
        /// player. Only one sound is loaded at a time, so PlaySound plays whichever was loaded
        /// last.
        /// </summary>
        private void LoadSound(string filename)
        {
            CurrentSound = filename;
            var assembly = typeof(App).GetTypeInfo().Assembly;
            Stream audioStream = assembly.GetManifestResourceStream("caltarix.Sounds." + CurrentSound);
            Plugin.SimpleAudioPlayer.ISimpleAudioPlayer player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;

            player.Load(audioStream);
        }

        /// <summary>
        /// Plays the loaded alarm once, without looping.
        /// </summary>
        private void PlaySound()
        {
            Plugin.SimpleAudioPlayer.ISimpleAudioPlayer player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;

            player.Loop = false;
            player.Play();
        }

        /// <summary>
        /// Stops the alarm only if it is playing. Called before each start or resume, on restart,
        /// and when the page leaves or the app sleeps.
        /// </summary>
        private void StopSound()
        {
            Plugin.SimpleAudioPlayer.ISimpleAudioPlayer player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;

            if (player.IsPlaying)
                player.Stop();
        }

        /// <summary>
        /// Even-odd ray test: for each edge that crosses a horizontal ray running right from
        /// testPoint, the result flips. Fewer than three vertices cannot enclose anything, so the
        /// method returns false. Example: for the square (0,0),(2,0),(2,2),(0,2) and the point
        /// (1,1), only the right edge crosses, at x = 2 &gt;= 1, so the result is true.
        /// </summary>
        public bool IsInPolygon(Xamarin.Forms.Point testPoint, IList<Xamarin.Forms.Point> vertices)
        {
            if (vertices.Count < 3)
            {
                return false;
            }

            var result = false;
            // Begins with the closing edge, from the last vertex to the first.
            var a = vertices[vertices.Count - 1];

            foreach (var b in vertices)
            {
                // Strictly between means a.Y != b.Y, so the division never divides by zero. The
                // expression gives the edge's x at the test point's height.
                if (this.IsBetween(testPoint.Y, a.Y, b.Y))
                {
                    if ((testPoint.Y - a.Y)/(b.Y - a.Y)*(b.X - a.X) + a.X >= testPoint.X)
                    {
                        result = !result;
                    }
                }
                else
                {
                    // A ray through a vertex flips once for each neighbour of that vertex with
                    // greater Y. A vertex where the boundary passes through therefore flips once,
                    // and a peak or valley flips zero or two times.
                    if (testPoint.Y == a.Y && testPoint.X < a.X && b.Y > testPoint.Y)
                    {
                        result = !result;
                    }
                    if (testPoint.Y == b.Y && testPoint.X < b.X && a.Y > testPoint.Y)
                    {
                        result = !result;
                    }
                }

                a = b;
            }

            return result;
        }

        /// <summary>
        /// True only when x lies strictly between a and b, in either order, because the two
        /// differences then have opposite signs. Example: x=1, a=0, b=2 gives -1, so true; at an
        /// endpoint the product is 0, so false.
        /// </summary>
        public bool IsBetween(double x, double a, double b)
        {
            return (x - a)*(x - b) < 0;
        }

        /// <summary>
        /// Pops this page; OnDisappearing then pauses the run and ends the animation timer.
        /// </summary>
        private void Back(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private void Info(object sender, EventArgs e)
        {
            ClessidraInfo info = new ClessidraInfo(Sezione.Clessidra1);
            Navigation.PushAsync(info);
        }

        private void Settings(object sender, EventArgs e)
        {
            // Passes this page as the IClessidra target along with the stored sound name. The
            // interface members below persist and apply sound, colour and duration changes.
            ClessidraSettingsPage settings = new ClessidraSettingsPage(this, Application.Current.Properties["clessidra_sound"].ToString());
            Navigation.PushAsync(settings);
        }


        /// <summary>
        /// Start/pause toggle: while running it pauses; otherwise it silences any alarm and starts
        /// or resumes.
        /// </summary>
        private void Start(object sender, EventArgs e)
        {
            if (!stopwatch.IsRunning)
            {
                StopSound();

                Start();
            }
            else
            {
                Stop();
            }
        }

        private void Restart(object sender, EventArgs e)
        {
            // Full reset to a fresh run that starts at once, whether the hourglass was running,
            // paused or finished.
            StopSound();

            TopCurrentHeight = 0;
            elapsed = 0;
            phase = 0;
            SandStartPhase = 0;
            ended = false;

            stopwatch.Stop();
            stopwatch.Reset();
            stopwatch.Start();

            ButtonStartLabel.Text = "Pausa";
            ButtonStartImage.Source = "clessidra_pause";

            DisableUI();
        }

        /// <summary>
        /// Pauses without resetting the stopwatch and re-enables the settings and info buttons.
        /// </summary>
        public void Stop()
        {
            stopwatch.Stop();
            ButtonStartLabel.Text = "Start";
            ButtonStartImage.Source = "clessidra_play";

            EnableUI();
        }

        /// <summary>
        /// Resumes the stopwatch from where it stopped. TopCurrentHeight and SandStartPhase keep
        /// their values until the next tick recomputes the level from the stopwatch.
        /// </summary>
        public void Start()
        {
            ButtonStartLabel.Text = "Pausa";
            ButtonStartImage.Source = "clessidra_pause";

            stopwatch.Start();
            elapsed = 0;
            phase = 0;
            ended = false;

            DisableUI();
        }

        private void EnableUI()
        {
            ButtonSettings.Opacity = 1;
            ButtonSettings.IsEnabled = true;

            ButtonInfo.Opacity = 1;
            ButtonInfo.IsEnabled = true;
        }

        /// <summary>
        /// Dims settings and info to half opacity and disables them while the hourglass runs.
        /// Pausing, the SLEEP message, leaving the page and the end of a run all call EnableUI
        /// again.
        /// </summary>
        private void DisableUI()
        {
            ButtonSettings.Opacity = 0.5;
            ButtonSettings.IsEnabled = false;

            ButtonInfo.Opacity = 0.5;
            ButtonInfo.IsEnabled = false;

        }
        /// <summary>
        /// Releases the screen, ends the animation timer, drops the sleep subscription, pauses the
        /// run and silences the alarm. The stopwatch is only paused, so the elapsed time survives a
        /// trip to another page.
        /// </summary>
        protected override void OnDisappearing()
        {
            DeviceDisplay.KeepScreenOn = false;
            TimerRun = false;
            MessagingCenter.Unsubscribe<App>(this, "SLEEP");
            Stop();
            StopSound();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            //Abilita lo schermo mentre la clessidra gira
            DeviceDisplay.KeepScreenOn = true;
            TimerRun = true;

            // On the app's SLEEP message, silences the alarm and pauses a running hourglass.
            MessagingCenter.Subscribe<App>(this, "SLEEP", (App sender) =>
            {
                StopSound();
                if (stopwatch.IsRunning)
                    Stop();
                return;
            });

            // Captures a fresh id. Timers from earlier appearances see a mismatch and return false
            // on their next tick.
            int timerId = ++TimerId;
            // Fires about 30 times per second, and returning true keeps the timer alive. Work
            // happens only while the stopwatch runs, so a paused or finished hourglass idles.
            Device.StartTimer(TimeSpan.FromMilliseconds(33.0), () =>
            {
                if (stopwatch.IsRunning)
                {
                    elapsed = (float)stopwatch.Elapsed.TotalMilliseconds;
                    TimeSpan time = TimeSpan.FromMilliseconds(elapsed);
                    // hh is the TimeSpan's Hours component, so a run of a day or more does not
                    // show its days.
                    LabelTime.Text = time.ToString(@"hh\:mm\:ss");

                    // Linear fill level. Example: with duration 60000 and elapsed 30000 it is
                    // margin + TopHeight/4; at elapsed = duration it reaches margin + TopHeight/2.
                    TopCurrentHeight = margin + elapsed * (TopHeight / 2) / duration;

                    // End of run: the button shows Start again, the alarm plays and the UI
                    // unlocks. The stopwatch is reset further down, after this tick's redraw.
                    if (elapsed > duration)
                    {
                        ButtonStartLabel.Text = "Start";
                        ButtonStartImage.Source = "clessidra_play";
                        ended = true;
                        SandStartPhase = 0;
                        PlaySound();

                        EnableUI();
                    }

                    // The stream first slides down 5 units per tick. Once its offset reaches
                    // TopHeight/2 - 2*margin, the dash phase moves instead.
                    if (SandStartPhase < (TopHeight / 2) - (margin * 2))
                    {
                        SandStartPhase += 5;
                    }
                    else
                    {
                        phase -= 5;
                    }

                    // Only the two sand canvases change over time; the glass and the bars are not
                    // invalidated here.
                    canvasViewFgTop.InvalidateSurface();
                    canvasViewFgBottom.InvalidateSurface();

                    // Resetting here makes later ticks skip all work until Start or Restart.
                    if (ended)
                    {
                        stopwatch.Stop();
                        stopwatch.Reset();
                    }

                    return TimerRun && timerId == TimerId;
                }
                return TimerRun && timerId == TimerId;
            });
        }

        /// <summary>
        /// Draws the translucent glass and its outline. The three transform steps move the centre
        /// of the outline's tight bounds to the view centre and scale x and y separately, so the
        /// bounds plus one stroke width fill the view. Every painter uses the same steps, which
        /// keeps the layers aligned.
        /// </summary>
        void OnCanvasViewPaintSurfaceBg(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear();

            // Closes the parsed figure so the stroke also joins its last point to its first.
            FillPath.Close();

            SKPaint paintfill = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = Xamarin.Forms.Color.FromHex("4046E6FF").ToSKColor(),
                StrokeWidth = 5,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round
            };

            SKPaint paintoutline = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = Xamarin.Forms.Color.FromHex("285D9A").ToSKColor(),
                StrokeWidth = 5,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round
            };

            SKRect fillBounds;
            FillPath.GetTightBounds(out fillBounds);

            canvas.Translate(info.Width / 2, info.Height / 2);
            canvas.Scale(info.Width / (fillBounds.Width + paintoutline.StrokeWidth), info.Height / (fillBounds.Height + paintoutline.StrokeWidth));
            canvas.Translate(-fillBounds.MidX, -fillBounds.MidY);

            canvas.DrawPath(FillPath, paintfill);
            canvas.DrawPath(FillPath, paintoutline);
        }

        /// <summary>
        /// Draws the two bars that cap the glass. Each is a rectangle 4*margin tall, centred on the
        /// top or bottom edge of the outline bounds and reaching 2*margin past each side.
        /// </summary>
        void OnCanvasViewPaintSurfaceFg(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear();

            SKPaint paintfill = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = Xamarin.Forms.Color.FromHex("285D9A").ToSKColor(),
                StrokeWidth = 5,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round
            };

            SKPath tophook = new SKPath();
            tophook.MoveTo(
                FillPath.Bounds.Left - (margin * 2),
                FillPath.Bounds.Top - (margin * 2));
            tophook.LineTo(
                FillPath.Bounds.Left + FillPath.Bounds.Width + (margin * 2),
                FillPath.Bounds.Top - (margin * 2));
            tophook.LineTo(
                FillPath.Bounds.Left + FillPath.Bounds.Width + (margin * 2),
                FillPath.Bounds.Top + (margin * 2));
            tophook.LineTo(
                FillPath.Bounds.Left - (margin * 2),
                FillPath.Bounds.Top + (margin * 2));
            tophook.Close();

            SKPath bottomhook = new SKPath();
            bottomhook.MoveTo(
                FillPath.Bounds.Left - (margin * 2),
                FillPath.Bounds.Top + FillPath.Bounds.Height - (margin * 2));
            bottomhook.LineTo(
                FillPath.Bounds.Left + FillPath.Bounds.Width + (margin * 2),
                FillPath.Bounds.Top + FillPath.Bounds.Height - (margin * 2));
            bottomhook.LineTo(
                FillPath.Bounds.Left + FillPath.Bounds.Width + (margin * 2),
                FillPath.Bounds.Top + FillPath.Bounds.Height + (margin * 2));
            bottomhook.LineTo(
                FillPath.Bounds.Left - (margin * 2),
                FillPath.Bounds.Top + FillPath.Bounds.Height + (margin * 2));
            bottomhook.Close();

            SKRect fillBounds;
            FillPath.GetTightBounds(out fillBounds);

            canvas.Translate(info.Width / 2, info.Height / 2);
            canvas.Scale(info.Width / (fillBounds.Width + paintfill.StrokeWidth), info.Height / (fillBounds.Height + paintfill.StrokeWidth));
            canvas.Translate(-fillBounds.MidX, -fillBounds.MidY);

            // DISEGNO GANCI
            canvas.DrawPath(tophook, paintfill);
            canvas.DrawPath(bottomhook, paintfill);
        }

        /// <summary>
        /// Draws the top sand in layers: a light funnel shape, its right half in the dark colour,
        /// grains clipped to that sand by SrcIn, and finally a DstOut rectangle that erases the top
        /// TopCurrentHeight - margin units. The sand therefore appears to drain from the top down.
        /// </summary>
        void OnCanvasViewPaintSurfaceFgTop(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;

            canvas.Clear();

            // Five-point funnel: a flat top margin below the bounds, sides down to a quarter of
            // the height, and a tip at the centre, margin above the middle.
            SKPath lighttrace = new SKPath();
            lighttrace.MoveTo(
                new SKPoint(
                    (FillPath.Bounds.Left + margin),
                    (FillPath.Bounds.Top + margin))
                );
            lighttrace.LineTo(
                new SKPoint(
                    (FillPath.Bounds.Right - margin),
                    (FillPath.Bounds.Top + margin))
                );
            lighttrace.LineTo(
                new SKPoint(
                    (FillPath.Bounds.Right - margin),
                    FillPath.Bounds.Top + (FillPath.Bounds.Height / 4))
                );
            lighttrace.LineTo(
                new SKPoint(
                    (FillPath.Bounds.Left + (FillPath.Bounds.Width / 2)),
                    (FillPath.Bounds.Top + (FillPath.Bounds.Height / 2) - margin))
                );
            lighttrace.LineTo(
                new SKPoint(
                    (FillPath.Bounds.Left + margin),
                    FillPath.Bounds.Top + (FillPath.Bounds.Height / 4))
                );
            lighttrace.Close();

            SKPaint lighttracepaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = Xamarin.Forms.Color.FromHex(LightColor).ToSKColor(),
                StrokeWidth = 5,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round
            };

            // Same outline starting at the centre line, so it covers only the right half, for
            // shading.
            SKPath darktrace = new SKPath();
            darktrace.MoveTo(
                new SKPoint(
                    (FillPath.Bounds.Left + (FillPath.Bounds.Width / 2)),
                    (FillPath.Bounds.Top + (margin)))
                );
            darktrace.LineTo(
                new SKPoint(
                    (FillPath.Bounds.Right - margin),
                    (FillPath.Bounds.Top + margin))
                );
            darktrace.LineTo(
                new SKPoint(
                    (FillPath.Bounds.Right - margin),
                    FillPath.Bounds.Top + (FillPath.Bounds.Height / 4))
                );
            darktrace.LineTo(
                new SKPoint(
                    (FillPath.Bounds.Left + (FillPath.Bounds.Width / 2)),
                    (FillPath.Bounds.Top + (FillPath.Bounds.Height / 2) - margin))
                );
            darktrace.Close();

            SKPaint darktracepaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = Xamarin.Forms.Color.FromHex(DarkColor).ToSKColor(),
                StrokeWidth = 5,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round
            };

            // Its lower edge is at Top + TopCurrentHeight - margin. On the first tick of a run,
            // TopCurrentHeight equals margin, so the shape has zero height and erases nothing
            // inside the bounds.
            SKPath tophourglass = new SKPath();
            tophourglass.MoveTo(
                new SKPoint(
                FillPath.Bounds.Left,
                FillPath.Bounds.Top)
                );

            tophourglass.LineTo(
                new SKPoint(
                FillPath.Bounds.Right,
                FillPath.Bounds.Top)
                );

            tophourglass.LineTo(
                new SKPoint(
                FillPath.Bounds.Right,
                (float)(FillPath.Bounds.Top + TopCurrentHeight - (margin)))
                );
            tophourglass.LineTo(
                new SKPoint(
                FillPath.Bounds.Left,
                (float)(FillPath.Bounds.Top + TopCurrentHeight - (margin)))
                );
            tophourglass.Close();

            // DstOut removes whatever is already drawn where this shape covers, regardless of the
            // shape's colour.
            SKPaint tophourglasspaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = Xamarin.Forms.Color.FromHex("FF0000").ToSKColor(),
                StrokeWidth = 5,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round,
                BlendMode = SKBlendMode.DstOut
            };

            // SrcIn shows a grain only where sand pixels already exist.
            SKPaint sandgrainpaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = Xamarin.Forms.Color.FromHex(DarkColor).ToSKColor(),
                StrokeWidth = 5,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round,
                BlendMode = SKBlendMode.SrcIn
            };

            SKRect fillBounds;
            FillPath.GetTightBounds(out fillBounds);

            canvas.Translate(info.Width / 2, info.Height / 2);
            canvas.Scale(info.Width / (fillBounds.Width + tophourglasspaint.StrokeWidth), info.Height / (fillBounds.Height + tophourglasspaint.StrokeWidth));
            canvas.Translate(-fillBounds.MidX, -fillBounds.MidY);

            //TRACCIAMENTI
            canvas.DrawPath(lighttrace, lighttracepaint);
            canvas.DrawPath(darktrace, darktracepaint);

            foreach (Xamarin.Forms.Point point in SandPointsTop)
            {
                sandgrainpaint.Color = Xamarin.Forms.Color.FromHex(GrainColor).ToSKColor();
                canvas.DrawCircle(point.ToSKPoint(), (margin / 6), sandgrainpaint);
            }

            //STRUTTURA PARTE SUPERIORE CLESSIDRA
            canvas.DrawPath(tophourglass, tophourglasspaint);
        }

        /// <summary>
        /// Draws the bottom pile shifted down by height = TopHeight/2 - TopCurrentHeight, so it
        /// rises as the top empties, along with the falling stream. A DstOut rectangle then erases
        /// everything below the glass's inner floor, hiding the part of the pile still shifted out
        /// of view.
        /// </summary>
        void OnCanvasViewPaintSurfaceFgBottom(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear();

            SKPaint lighttracepaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = Xamarin.Forms.Color.FromHex(LightColor).ToSKColor(),
                StrokeWidth = 5,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round
            };

            // Example: on the first tick this is TopHeight/2 - margin; at the end of a run it is
            // -margin, so the pile finishes margin above its unshifted place.
            double height = (TopHeight / 2) - TopCurrentHeight;

            // Mirror of the top funnel: base at the bottom of the bounds, sides up to three
            // quarters of the height, tip margin below the middle, all moved by height.
            SKPath lighttrace = new SKPath();
            lighttrace.MoveTo(
                new SKPoint(
                    (FillPath.Bounds.Left + margin),
                    (float)(FillPath.Bounds.Top + FillPath.Bounds.Height + height))
                );
            lighttrace.LineTo(
                new SKPoint(
                    (FillPath.Bounds.Right - margin),
                    (float)(FillPath.Bounds.Top + FillPath.Bounds.Height + height))
                );
            lighttrace.LineTo(
                new SKPoint(
                    (FillPath.Bounds.Right - margin),
                    (float)(FillPath.Bounds.Top + FillPath.Bounds.Height - (FillPath.Bounds.Height / 4) + height))
                );
            lighttrace.LineTo(
                new SKPoint(
                    FillPath.Bounds.Left + (FillPath.Bounds.Width / 2),
                    (float)(FillPath.Bounds.Top + (FillPath.Bounds.Height / 2) + (margin) + height))
                );
            lighttrace.LineTo(
                new SKPoint(
                    (FillPath.Bounds.Left + margin),
                    (float)(FillPath.Bounds.Top + FillPath.Bounds.Height - (FillPath.Bounds.Height / 4) + height))
                );
            lighttrace.Close();

            SKPaint darktracepaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = Xamarin.Forms.Color.FromHex(DarkColor).ToSKColor(),
                StrokeWidth = 5,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round
            };

            SKPath darktrace = new SKPath();
            darktrace.MoveTo(
                new SKPoint(
                    (FillPath.Bounds.Left + (FillPath.Bounds.Width / 2)),
                    (float)(FillPath.Bounds.Top + FillPath.Bounds.Height + height))
                );
            darktrace.LineTo(
                new SKPoint(
                    (FillPath.Bounds.Right - margin),
                    (float)(FillPath.Bounds.Top + FillPath.Bounds.Height + height))
                );
            darktrace.LineTo(
                new SKPoint(
                    (FillPath.Bounds.Right - margin),
                    (float)(FillPath.Bounds.Top + FillPath.Bounds.Height - (FillPath.Bounds.Height / 4) + height))
                );
            darktrace.LineTo(
                new SKPoint(
                    FillPath.Bounds.Left + (FillPath.Bounds.Width / 2),
                    (float)(FillPath.Bounds.Top + (FillPath.Bounds.Height / 2) + (margin) + height))
                );
            darktrace.Close();

            // Covers from margin above the bottom edge down to twice the bounds height below the
            // top, that is, everything beneath the inner floor.
            SKPath bottomhourglass = new SKPath();
            bottomhourglass.MoveTo(
                new SKPoint(
                    (FillPath.Bounds.Left + margin),
                    (FillPath.Bounds.Top + FillPath.Bounds.Height - (margin)))
                );
            bottomhourglass.LineTo(
                new SKPoint(
                    (FillPath.Bounds.Right - margin),
                    (FillPath.Bounds.Top + FillPath.Bounds.Height - (margin)))
                );
            bottomhourglass.LineTo(
                new SKPoint(
                    (FillPath.Bounds.Right - margin),
                    (FillPath.Bounds.Top + (FillPath.Bounds.Height * 2)))
                );
            bottomhourglass.LineTo(
                new SKPoint(
                    (FillPath.Bounds.Left + margin),
                    (FillPath.Bounds.Top + (FillPath.Bounds.Height * 2)))
                );
            bottomhourglass.Close();

            SKPaint bottomhourglasspaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = Xamarin.Forms.Color.FromHex("FF0000").ToSKColor(),
                StrokeWidth = 5,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round,
                BlendMode = SKBlendMode.DstOut
            };

            SKPaint sandgrainpaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = Xamarin.Forms.Color.FromHex(LightColor).ToSKColor(),
                StrokeWidth = 5,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round,
                BlendMode = SKBlendMode.SrcIn
            };

            // Vertical line down the centre, half the bounds tall, moved down by SandStartPhase.
            SKPath sandfall = new SKPath();
            sandfall.MoveTo(
                new SKPoint(
                    (FillPath.Bounds.Left + (FillPath.Bounds.Width / 2)),
                    (FillPath.Bounds.Top + SandStartPhase + (margin * 2)))
                );
            sandfall.LineTo(
                new SKPoint(
                    (FillPath.Bounds.Left + (FillPath.Bounds.Width / 2)),
                    (FillPath.Bounds.Top + (FillPath.Bounds.Height / 2) + SandStartPhase + (margin * 2)))
                );

            // Zero-length dashes with round caps draw as dots spaced margin apart, each margin/3
            // wide; phase shifts them along the line.
            float[] intervals = new float[] { 0, margin };
            // On the freshly cleared canvas, DstATop still shows the stream because nothing lies
            // under it yet, which is why the stream is drawn before the pile.
            SKPaint sandfill = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = Xamarin.Forms.Color.FromHex(DarkColor).ToSKColor(),
                StrokeWidth = margin / 3,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round,
                PathEffect = SKPathEffect.CreateDash(intervals, phase),
                BlendMode = SKBlendMode.DstATop
            };

            SKRect fillBounds;
            FillPath.GetTightBounds(out fillBounds);

            canvas.Translate(info.Width / 2, info.Height / 2);
            canvas.Scale(info.Width / (fillBounds.Width + bottomhourglasspaint.StrokeWidth), info.Height / (fillBounds.Height + bottomhourglasspaint.StrokeWidth));
            canvas.Translate(-fillBounds.MidX, -fillBounds.MidY);

            //TRACCIAMENTI

            //TRACCIA SABBIA CHE CADE
            if (!ended && stopwatch.IsRunning)
                canvas.DrawPath(sandfall, sandfill);

            // The funnel shape is filled in the dark colour and the half shape in the light
            // colour, the reverse of the top painter.
            canvas.DrawPath(lighttrace, darktracepaint);
            canvas.DrawPath(darktrace, lighttracepaint);

            // Grains land only on the pile or the stream, through SrcIn.
            foreach (Xamarin.Forms.Point point in SandPointsBottom)
            {
                sandgrainpaint.Color = Xamarin.Forms.Color.FromHex(GrainColor).ToSKColor();
                canvas.DrawCircle(point.ToSKPoint(), (margin / 6), sandgrainpaint);
            }

            //STRUTTURA PARTE INFERIORE CLESSIDRA
            canvas.DrawPath(bottomhourglass, bottomhourglasspaint);
        }

        #region IClessidra Implementation

        /// <summary>
        /// Persists the chosen sound name and loads it so the next alarm uses it.
        /// </summary>
        void IClessidra.SetSound(string filename)
        {
            Application.Current.Properties["clessidra_sound"] = filename;
            Application.Current.SavePropertiesAsync();
            LoadSound(filename);
        }

        /// <summary>
        /// Stores the colour's id, which the constructor maps back to an entry of Colori, and
        /// repaints with its three colours.
        /// </summary>
        void IClessidra.SetColor(caltarix.Data.ClessidraColore color)
        {
            Application.Current.Properties["clessidra_color"] = color.Id;
            Application.Current.SavePropertiesAsync();
            SetColorClessidra(color.LightColor, color.DarkColor, color.GrainColor);
        }

        /// <summary>
        /// Only the two sand canvases use these colours, so only they are invalidated.
        /// </summary>
        private void SetColorClessidra(string light, string dark, string grain)
        {
            LightColor = light;
            DarkColor = dark;
            GrainColor = grain;
            canvasViewFgTop.InvalidateSurface();
            canvasViewFgBottom.InvalidateSurface();
        }

        /// <summary>
        /// Takes seconds and stores milliseconds, so 90 becomes 90000. It also stops and clears the
        /// current run and sets the label to 00:00:00, so a new duration always begins with a full
        /// top.
        /// </summary>
        public void SetDuration(long seconds)
        {
            TopCurrentHeight = 0;
            elapsed = 0;
            phase = 0;
            SandStartPhase = 0;
            ended = false;

            stopwatch.Stop();
            stopwatch.Reset();

            duration = seconds * 1000;
            // Stored as a long, matching the (long) cast in the constructor.
            Application.Current.Properties["clessidra_duration"] = duration;
            Application.Current.SavePropertiesAsync();

            canvasViewFgTop.InvalidateSurface();
            canvasViewFgBottom.InvalidateSurface();

            TimeSpan time = TimeSpan.FromMilliseconds(elapsed);
            LabelTime.Text = time.ToString(@"hh\:mm\:ss");

        }
        #endregion
    }

}
