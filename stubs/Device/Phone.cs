// The stand-in phone (no Android phone here): starts the app as Android does, from the activity marked
// [Activity(MainLauncher = true)] in caltarix.Droid (OnCreate, OnStart, OnResume on the UI thread), shows what
// its screen shows (the shown page, the texts of its labels, buttons and fields, the alerts, the addresses the
// browser opens) each time that changes, and takes the user's input as lines (Do). Its folders are
// environment variables the app's stand-ins read: CALTARIX_STORAGE, CALTARIX_PICTURES, CALTARIX_MICROPHONE.
// Time passes only while the phone runs (Do, Run, Idle); between them the app's UI thread is held.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Views;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;
using View = Xamarin.Forms.View;

namespace caltarix.Device
{
    public class Phone
    {
        readonly object driving = new object();
        readonly List<Exception> crashes = new List<Exception>();
        StringBuilder printed = new StringBuilder();
        UiThread ui;
        string lastScreen;
        int urisPrinted, crashesPrinted;

        /// <summary>
        /// The phone's storage folder (CALTARIX_STORAGE); null keeps the environment's.
        /// </summary>
        public string Storage { get; set; }

        /// <summary>
        /// The phone's pictures folder (CALTARIX_PICTURES); null keeps the environment's.
        /// </summary>
        public string Pictures { get; set; }

        /// <summary>
        /// The WAV file the microphone hears (CALTARIX_MICROPHONE); null keeps the environment's.
        /// </summary>
        public string Microphone { get; set; }

        /// <summary>
        /// Where the phone prints (standard output by default).
        /// </summary>
        public TextWriter Output { get; set; } = Console.Out;

        public Activity Activity { get; private set; }

        public Platform Platform => (Activity as FormsAppCompatActivity)?.Platform;

        /// <summary>
        /// The page the user sees.
        /// </summary>
        public Page Shown => Platform?.ShownPage;

        /// <summary>
        /// The alert on top (AlertArguments, ActionSheetArguments or an Android AlertDialog), or null.
        /// </summary>
        public object PendingAlert => (object)Platform?.Alerts.LastOrDefault() ?? AlertDialog.Shown.LastOrDefault();

        public string LastOpenedUri => Platform?.OpenedUris.LastOrDefault();

        /// <summary>
        /// What the app let escape on its UI thread.
        /// </summary>
        public IReadOnlyList<Exception> Crashes
        {
            get
            {
                lock (crashes)
                    return crashes.ToList();
            }
        }

        /// <summary>
        /// The app ended (its activity finished).
        /// </summary>
        public bool Closed => Activity == null || Activity.IsFinishing;

        /// <summary>
        /// Starts the app; returns what the phone printed.
        /// </summary>
        public string Start()
        {
            lock (driving)
            {
                printed = new StringBuilder();
                if (Storage != null)
                    Environment.SetEnvironmentVariable("CALTARIX_STORAGE", Storage);
                if (Pictures != null)
                    Environment.SetEnvironmentVariable("CALTARIX_PICTURES", Pictures);
                if (Microphone != null)
                    Environment.SetEnvironmentVariable("CALTARIX_MICROPHONE", Microphone);

                // The phone is held upright when the app starts.
                var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
                (metrics.WidthPixels, metrics.HeightPixels) = (Math.Min(metrics.WidthPixels, metrics.HeightPixels), Math.Max(metrics.WidthPixels, metrics.HeightPixels));

                var launcher = Assembly.Load("caltarix.Droid").GetTypes()
                    .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                ui = UiThread.Start();
                ui.Crashed += e =>
                {
                    lock (crashes)
                        crashes.Add(e);
                };
                ui.Invoke(() =>
                {
                    Activity = (Activity)Activator.CreateInstance(launcher);
                    Activity.PerformCreate(null);
                    Activity.PerformStart();
                    Activity.PerformResume();
                });
                ui.Idle();
                Report();
                return printed.ToString();
            }
        }

        /// <summary>
        /// One line of the phone's input (see Program); returns what the phone printed.
        /// </summary>
        public string Do(string line)
        {
            lock (driving)
            {
                printed = new StringBuilder();
                line = line.Trim();
                int space = line.IndexOf(' ');
                string command = space < 0 ? line : line.Substring(0, space);
                string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
                if (command == "quit")
                {
                    Stop();
                    return printed.ToString();
                }
                if (command == "" || command.StartsWith("#"))
                    return "";
                if (ui == null || Closed)
                {
                    Print("(the app is closed)");
                    return printed.ToString();
                }
                try
                {
                    Command(command, rest);
                }
                catch (Exception e)
                {
                    Print("!! crash: " + e.GetType().Name + ": " + e.Message);
                    Console.Error.WriteLine(e);
                }
                ui.Idle();
                Report();
                return printed.ToString();
            }
        }

        /// <summary>
        /// Lets the app run for this time (timers, animations, answers coming in); returns what was printed.
        /// </summary>
        public string Run(TimeSpan time)
        {
            lock (driving)
            {
                printed = new StringBuilder();
                if (ui == null)
                    return "";
                ui.Run(time);
                Report();
                return printed.ToString();
            }
        }

        /// <summary>
        /// Runs what the app has queued and the timers that are due; returns what was printed.
        /// </summary>
        public string Idle()
        {
            lock (driving)
            {
                printed = new StringBuilder();
                if (ui == null)
                    return "";
                ui.Idle();
                Report();
                return printed.ToString();
            }
        }

        /// <summary>
        /// The screen as the phone prints it.
        /// </summary>
        public string Screen()
        {
            lock (driving)
                return ui == null ? "" : ui.Invoke(ScreenText);
        }

        /// <summary>
        /// Runs code on the app's UI thread (for reading or changing its elements), then what it queued.
        /// </summary>
        public T OnUi<T>(Func<T> func)
        {
            lock (driving)
            {
                var result = ui.Invoke(func);
                ui.Idle();
                return result;
            }
        }

        public void OnUi(Action action) => OnUi(() => { action(); return 0; });

        /// <summary>
        /// An element on the screen by x:Name or visible text (as `tap` finds it), or null.
        /// </summary>
        public Element Find(string nameOrText) => OnUi(() => FindOnScreen(nameOrText));

        /// <summary>
        /// Ends the app as Android does when it is closed (pause, stop, destroy), then what the app's process
        /// held goes, so that a new Phone can start it again in this process.
        /// </summary>
        public void Stop()
        {
            lock (driving)
            {
                if (ui == null)
                    return;
                try
                {
                    ui.Invoke(() =>
                    {
                        var platform = Platform;
                        // Android pauses, stops and destroys a finishing activity whatever it
                        // shows; here the three calls are skipped when the platform shows no page.
                        if (platform != null && platform.ShownPages.Count > 0)
                        {
                            Activity.PerformPause();
                            Activity.PerformStop();
                            Activity.PerformDestroy();
                        }
                    });
                    ui.Idle();
                }
                finally
                {
                    ui.Stop();
                    ui = null;
                    // On a phone these static holders end with the app's process. Here the process
                    // goes on, so they are cleared by hand: Application.Current, the
                    // MessagingCenter subscribers, the DependencyService instances and the push
                    // plugin's delegate fields, through reflection into their non-public members.
                    Application.ClearCurrent();
                    typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
                    var implementations = (IDictionary)typeof(DependencyService).GetField("DependencyImplementations", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                    foreach (var data in implementations.Values)
                        data?.GetType().GetProperty("GlobalInstance").SetValue(data, null);
                    AlertDialog.Shown.Clear();
                    var push = CrossFirebasePushNotification.Current;
                    foreach (var field in push.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                        field.SetValue(push, null);
                }
            }
        }

        void Print(string text)
        {
            Output.WriteLine(text);
            printed.AppendLine(text);
        }

        // Prints what changed: new browser addresses, crashes, the screen.
        void Report()
        {
            string screen = ui.Invoke(ScreenText);
            var uris = Platform?.OpenedUris.ToList() ?? new List<string>();
            for (; urisPrinted < uris.Count; urisPrinted++)
                Print("browser: " + uris[urisPrinted]);
            foreach (var e in Crashes.Skip(crashesPrinted))
            {
                Print("!! crash: " + e.GetType().Name + ": " + e.Message);
                Console.Error.WriteLine(e);
                crashesPrinted++;
            }
            if (screen != lastScreen)
                Print(screen);
            lastScreen = screen;
        }

        void Command(string command, string rest)
        {
            string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string name = words.FirstOrDefault() ?? "";
            string text = rest.Length > name.Length ? rest.Substring(name.Length + 1) : "";
            bool touch = new[] { "tap", "type", "pick", "toggle", "press", "release", "drag", "scroll" }.Contains(command);
            if (touch && PendingAlert != null)
            {
                Print("(an alert is open: answer it)");
                return;
            }
            switch (command)
            {
                case "tap":
                    ui.Invoke(() => Tap(rest));
                    break;
                case "type":
                    ui.Invoke(() => Type(name, text));
                    break;
                case "pick":
                    ui.Invoke(() => Pick(name, text));
                    break;
                case "toggle":
                    ui.Invoke(() => Toggle(name));
                    break;
                case "press":
                case "release":
                    ui.Invoke(() => Hold(name, command == "press"));
                    break;
                case "answer":
                    ui.Invoke(() => Answer(rest));
                    break;
                case "back":
                    ui.Invoke(Back);
                    break;
                case "rotate":
                    ui.Invoke(() => Platform.PhoneLandscape = !Platform.PhoneLandscape);
                    break;
                case "shake":
                    Shake();
                    break;
                case "notify":
                    ui.Invoke(() => Notify(rest));
                    break;
                case "wait":
                    ui.Run(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture)));
                    break;
                case "screen":
                    lastScreen = null;
                    break;
                case "drag":
                    Drag(name, words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray());
                    break;
                case "scroll":
                    ui.Invoke(() => Scroll(name));
                    break;
                case "pause":
                    ui.Invoke(() => Activity.PerformPause());
                    break;
                case "resume":
                    ui.Invoke(() => Activity.PerformResume());
                    break;
                default:
                    Print("? commands: tap NAME|TEXT [INDEX], type NAME TEXT, pick NAME INDEX|TEXT, toggle NAME, press NAME, release NAME, answer TEXT, back, rotate, shake, notify KEY=VALUE, wait SECONDS, drag NAME X1 Y1 X2 Y2, scroll NAME, pause, resume, screen, quit");
                    break;
            }
        }

        // ---- finding what the user sees ----

        // What the user sees: not hidden, not laid out to nothing (a row of height 0).
        IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Width == 0 || visual.Height == 0))
                yield break;
            yield return element;
            if (element is Label || element is Button || element is InputView)
                yield break;
            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            if (element is ListView list)
                children = children.Concat(Platform.ShownRows(list));
            else if (element is ViewCell cell)
                children = cell.View != null ? new[] { cell.View } : new Element[0];
            foreach (var child in children.ToList())
            {
                if (child is Page)
                    continue;
                foreach (var descendant in Visible(child))
                    yield return descendant;
            }
        }

        static string Text(Element element)
        {
            switch (element)
            {
                case Label label:
                    return label.FormattedText?.ToString() ?? label.Text;
                case Button button:
                    return button.Text;
                case TextCell cell:
                    return cell.Text;
                case Span span:
                    return span.Text;
                default:
                    return null;
            }
        }

        // By x:Name (hidden ones too when hidden is true: a Picker opened from code), by visible text or image
        // file, or a tab / carousel page by title, icon or page type; in that order.
        IEnumerable<Element> Matches(string target, bool hidden = false)
        {
            var platform = Platform;
            var chain = platform.ShownPages;
            var visible = Visible(chain[chain.Count - 1]).ToList();
            var shown = hidden ? platform.ShownElements : visible;
            for (int i = chain.Count - 1; i >= 0; i--)
            {
                object found = null;
                try
                {
                    found = chain[i].FindByName(target);
                }
                catch (InvalidOperationException)
                {
                }
                if (found is Element element && (shown.Contains(element) || (element is Page && chain.Contains(element.Parent))))
                    yield return element;
            }
            foreach (var named in shown.Where(e => e.StyleId == target))
                yield return named;

            visible.AddRange(visible.OfType<Label>().Where(l => l.FormattedText != null).SelectMany(l => l.FormattedText.Spans).ToList());
            foreach (var byText in visible.Where(e => Text(e)?.Trim() == target || (e as Image)?.Source is FileImageSource file && file.File == target))
                yield return byText;
            foreach (var byText in visible.Where(e => Text(e)?.Trim() != target && string.Equals(Text(e)?.Trim(), target, StringComparison.OrdinalIgnoreCase)))
                yield return byText;

            foreach (var page in chain)
            {
                IEnumerable<Page> children = page is TabbedPage tabbed ? tabbed.Children : page is CarouselPage carousel ? carousel.Children : null;
                foreach (var child in children ?? new Page[0])
                {
                    var root = (child as NavigationPage)?.RootPage ?? child;
                    if (child.Title == target || (child.IconImageSource as FileImageSource)?.File == target || root.GetType().Name == target)
                        yield return child;
                }
            }
        }

        // The links of the page a web view shows, which `tap ADDRESS` follows.
        static IEnumerable<string> WebLinks(Android.Webkit.WebView web) =>
            System.Text.RegularExpressions.Regex.Matches(web?.Data ?? "", "<a href=\"([^\"]*)\"").Select(m => System.Net.WebUtility.HtmlDecode(m.Groups[1].Value));

        Element FindOnScreen(string target, bool hidden = false) => Matches(target, hidden).FirstOrDefault();

        T Find<T>(string target, bool hidden = false) where T : class
        {
            var element = FindOnScreen(target, hidden) as T;
            if (element == null)
                Print("? no " + typeof(T).Name + " \"" + target + "\" on the screen");
            return element;
        }

        // ---- the commands ----

        // "tap TARGET INDEX": row INDEX of a list, else the INDEX-th (from 0) of the elements TARGET names.
        void Tap(string target)
        {
            var element = FindOnScreen(target);
            int space = target.LastIndexOf(' ');
            if (element == null && space > 0 && int.TryParse(target.Substring(space + 1), out int index))
            {
                element = FindOnScreen(target.Substring(0, space));
                if (element is ListView list)
                {
                    var cell = ((ITemplatedItemsView<Cell>)list).TemplatedItems[index];
                    list.NotifyRowTapped(index, cell);
                    return;
                }
                if (element is ItemsView itemsView)
                    element = ((IElementController)itemsView).LogicalChildren.Where(c => c.BindingContext != null).ElementAtOrDefault(index);
                else
                    element = Matches(target.Substring(0, space)).Distinct().ElementAtOrDefault(index);
            }
            var web = element == null ? Visible(Platform.ShownPage).OfType<Xamarin.Forms.WebView>().Select(v => (Platform.GetRenderer(v) as WebViewRenderer)?.Control).FirstOrDefault(w => WebLinks(w).Contains(target)) : null;
            if (web != null)
            {
                web.TapLink(target);
                return;
            }
            if (element == null)
            {
                Print("? nothing \"" + target + "\" on the screen");
                return;
            }
            if (element is Page page)
            {
                if (page.Parent is TabbedPage tabbed)
                    tabbed.CurrentPage = page;
                else if (page.Parent is CarouselPage carousel)
                    carousel.CurrentPage = (ContentPage)page;
                return;
            }
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement visual && !visual.IsEnabled)
                {
                    Print("(disabled)");
                    return;
                }
            }
            switch (element)
            {
                case Button button:
                    // A tap calls the element's SendPressed, SendReleased and SendClicked straight
                    // away. It never passes through the native button's touch handling, so its
                    // renderer takes no part.
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    return;
                case ImageButton imageButton:
                    imageButton.SendPressed();
                    imageButton.SendReleased();
                    imageButton.SendClicked();
                    return;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return;
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    return;
                case Span span:
                    var label = span.Parent?.Parent as Label;
                    var spanTaps = span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    if (label != null && spanTaps.Count > 0)
                    {
                        spanTaps.ForEach(t => t.SendTapped(label));
                        return;
                    }
                    element = label;
                    break;
            }
            for (var e = element; e != null && !(e is Page); e = e.Parent)
            {
                if (e is View view)
                {
                    // Only recognizers wanting one tap fire: the phone taps once, so double-tap
                    // recognizers are never raised here.
                    var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired <= 1).ToList();
                    if (taps.Count > 0)
                    {
                        taps.ForEach(t => t.SendTapped(view));
                        return;
                    }
                }
                if (e is Cell cell && e.Parent is ListView list)
                {
                    list.NotifyRowTapped(((ITemplatedItemsView<Cell>)list).TemplatedItems.GetGlobalIndexOfItem(cell.BindingContext), cell);
                    return;
                }
                if (e.Parent is CarouselView carouselView)
                {
                    carouselView.CurrentItem = e.BindingContext;
                    return;
                }
                if (e.Parent is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
                {
                    selectable.SelectedItem = e.BindingContext;
                    return;
                }
            }
            Print("(nothing happens)");
        }

        void Type(string name, string text)
        {
            var input = Find<InputView>(name);
            if (input == null)
                return;
            // The whole text is set in one step and replaces what was there, so TextChanged fires
            // once rather than once per key as on a phone. A SearchBar is then also submitted,
            // which on a phone happens only from the keyboard's search key.
            input.Text = text;
            (input as SearchBar)?.OnSearchButtonPressed();
        }

        void Pick(string name, string choice)
        {
            var picker = Find<Picker>(name, true);
            if (picker == null)
                return;
            // A choice that is neither a number nor one of the Items gives IndexOf -1, which
            // leaves the picker with no selection.
            picker.SelectedIndex = int.TryParse(choice, out int index) ? index : picker.Items.IndexOf(choice);
        }

        void Toggle(string name)
        {
            var element = FindOnScreen(name);
            if (element is Switch toggle)
                toggle.IsToggled = !toggle.IsToggled;
            else if (element is CheckBox check)
                check.IsChecked = !check.IsChecked;
            else
                Print("? no switch \"" + name + "\" on the screen");
        }

        void Hold(string name, bool press)
        {
            var button = Find<VisualElement>(name);
            if (button is Button b)
            {
                if (press)
                    b.SendPressed();
                else
                    b.SendReleased();
            }
            else if (button is ImageButton i)
            {
                if (press)
                    i.SendPressed();
                else
                    i.SendReleased();
            }
        }

        void Answer(string text)
        {
            var alert = PendingAlert;
            if (alert is AlertArguments arguments && (text == arguments.Accept || text == arguments.Cancel))
            {
                // The alert leaves the list before its result is set, so code that runs when the
                // result completes already sees it closed.
                Platform.Alerts.Remove(alert);
                arguments.SetResult(text == arguments.Accept);
            }
            else if (alert is ActionSheetArguments sheet && (sheet.Buttons.Contains(text) || text == sheet.Cancel || text == sheet.Destruction))
            {
                Platform.Alerts.Remove(alert);
                sheet.SetResult(text);
            }
            else if (alert is AlertDialog dialog && Enum.GetValues(typeof(DialogButtonType)).Cast<int>().Select(dialog.GetButton).FirstOrDefault(b => b?.Text == text) is Android.Widget.Button button)
                button.PerformClick();
            else
                Print(alert == null ? "(no alert)" : "? the alert has no \"" + text + "\"");
        }

        void Back()
        {
            var alert = PendingAlert;
            if (alert is AlertDialog dialog)
                dialog.Dismiss();
            else if (alert != null)
            {
                Platform.Alerts.Remove(alert);
                (alert as AlertArguments)?.SetResult(false);
                (alert as ActionSheetArguments)?.SetResult(null);
            }
            else
            {
                // On a phone, Android itself calls pause, stop and destroy some time after the
                // activity finishes. Here the phone calls them at once, right after OnBackPressed.
                Activity.OnBackPressed();
                if (Activity.IsFinishing)
                {
                    Activity.PerformPause();
                    Activity.PerformStop();
                    Activity.PerformDestroy();
                    Print("(the app closed)");
                }
            }
        }

        // The phone at rest, again 300 ms later, then 300 ms later a strong jolt: one shake.
        void Shake()
        {
            ui.Invoke(() => Android.Hardware.SensorManager.Feed(0, 0, 9.81f));
            ui.Run(TimeSpan.FromMilliseconds(300));
            ui.Invoke(() => Android.Hardware.SensorManager.Feed(0, 0, 9.81f));
            ui.Run(TimeSpan.FromMilliseconds(300));
            ui.Invoke(() => Android.Hardware.SensorManager.Feed(20, 20, 9.81f));
        }

        void Notify(string data)
        {
            var values = new Dictionary<string, object>();
            foreach (var pair in data.Split(new[] { ' ', '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int i = pair.IndexOf('=');
                if (i > 0)
                    values[pair.Substring(0, i)] = pair.Substring(i + 1);
            }
            CrossFirebasePushNotification.Current.OpenNotification(values);
        }

        // Down at (x1, y1), four moves, up at (x2, y2), in pixels of the element's native view.
        void Drag(string name, float[] points)
        {
            if (points.Length != 4)
            {
                Print("? drag NAME X1 Y1 X2 Y2");
                return;
            }
            var view = ui.Invoke(() =>
            {
                var element = Find<VisualElement>(name);
                return element == null ? null : Xamarin.Forms.Platform.Android.Platform.GetRenderer(element)?.View;
            });
            if (view == null)
            {
                Print("? \"" + name + "\" takes no touches");
                return;
            }
            long down = Environment.TickCount64;
            for (int step = 0; step <= 5; step++)
            {
                // A finger gives many moves at uneven times; here there are exactly four moves, 20
                // ms apart. For example, X1 0 and X2 100 give x = 0, 25, 50, 75, 100, 100 for
                // steps 0 to 5, with Down at step 0, Move at steps 1 to 4 and Up at step 5.
                float x = points[0] + (points[2] - points[0]) * Math.Min(step, 4) / 4;
                float y = points[1] + (points[3] - points[1]) * Math.Min(step, 4) / 4;
                var action = step == 0 ? MotionEventActions.Down : step == 5 ? MotionEventActions.Up : MotionEventActions.Move;
                ui.Invoke(() => view.DispatchTouchEvent(MotionEvent.Obtain(down, Environment.TickCount64, action, x, y, 0)));
                ui.Run(TimeSpan.FromMilliseconds(20));
            }
        }

        void Scroll(string name)
        {
            var element = FindOnScreen(name);
            if (element is ListView list)
                Platform.Scroll(list);
            else if (element is ItemsView itemsView)
            {
                int count = itemsView.ItemsSource?.Cast<object>().Count() ?? 0;
                // All items are reported visible in one Scrolled event, and the threshold is
                // reached at once whenever RemainingItemsThreshold is 0 or more. On a phone only
                // the items in view are reported as the list moves.
                itemsView.SendScrolled(new ItemsViewScrolledEventArgs { FirstVisibleItemIndex = 0, LastVisibleItemIndex = count - 1 });
                if (itemsView.RemainingItemsThreshold >= 0)
                    itemsView.SendRemainingItemsThresholdReached();
            }
            else if (element is ScrollView scroll)
                ((IScrollViewController)scroll).SetScrolledPosition(0, Math.Max(0, Math.Min(scroll.ScrollY + scroll.Height, scroll.ContentSize.Height - scroll.Height)));
            else
                Print("? no list \"" + name + "\" on the screen");
        }

        // ---- the screen ----

        string ScreenText()
        {
            var platform = Platform;
            if (platform == null || platform.ShownPage == null)
                return "== (nothing shown)";
            var screen = new StringBuilder();
            var chain = platform.ShownPages;
            var names = new List<string>();
            foreach (var page in chain)
            {
                if (page is NavigationPage)
                    continue;
                string name = page.GetType().Name;
                if (page is TabbedPage tabbed)
                    name += " (" + (tabbed.Children.IndexOf(tabbed.CurrentPage) + 1) + "/" + tabbed.Children.Count + ")";
                else if (page is CarouselPage carousel)
                    name += " (" + (carousel.Children.IndexOf(carousel.CurrentPage) + 1) + "/" + carousel.Children.Count + ")";
                names.Add(name);
            }
            bool modal = Application.Current?.NavigationProxy.ModalStack.Contains(chain[0]) == true;
            screen.Append("== ").Append(string.Join(" > ", names)).AppendLine(modal ? " (modal)" : "");
            foreach (var tabbed in chain.OfType<TabbedPage>())
            {
                var tabs = tabbed.Children.Select(c => (c == tabbed.CurrentPage ? "*" : "") + c.Title + "(" + (c.IconImageSource as FileImageSource)?.File + ")");
                screen.Append("tabs: ").Append(string.Join(" | ", tabs)).Append("  bar ").AppendLine(tabbed.BarBackgroundColor.ToHex());
            }
            foreach (var element in Visible(chain[chain.Count - 1]))
            {
                string line = null;
                switch (element)
                {
                    case Label _:
                    case TextCell _:
                        line = Text(element);
                        break;
                    case Button button:
                        line = "[" + button.Text + "]";
                        break;
                    case InputView input:
                        line = "{" + (string.IsNullOrEmpty(input.Text) && !string.IsNullOrEmpty(input.Placeholder) ? "(" + input.Placeholder + ")" : input.Text) + "}";
                        break;
                    case Picker picker:
                        line = "<" + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "(" + picker.Title + ")") + ">";
                        break;
                    case Switch toggle:
                        line = toggle.IsToggled ? "(on)" : "(off)";
                        break;
                    case CheckBox check:
                        line = check.IsChecked ? "[x]" : "[ ]";
                        break;
                    case Xamarin.Forms.WebView web:
                        line = "web: " + ((web.Source as UrlWebViewSource)?.Url ?? (web.Source is HtmlWebViewSource ? "(html)" : ""));
                        line += string.Concat(WebLinks((Platform.GetRenderer(web) as WebViewRenderer)?.Control).Select(l => " <" + l + ">"));
                        break;
                    case ActivityIndicator indicator when indicator.IsRunning:
                        line = "(loading)";
                        break;
                    case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                        string tapName = string.IsNullOrEmpty(view.StyleId) ? ((view as Image)?.Source as FileImageSource)?.File : view.StyleId;
                        line = tapName == null ? null : "(" + tapName + ")";
                        break;
                }
                if (string.IsNullOrWhiteSpace(line))
                    continue;
                line = line.Replace("\r\n", " ").Replace('\n', ' ');
                screen.AppendLine(line.Length > 160 ? line.Substring(0, 160) + "…" : line);
            }
            foreach (var alert in platform.Alerts)
            {
                if (alert is AlertArguments arguments)
                    screen.Append("! ").Append(arguments.Title).Append(": ").Append(arguments.Message).Append(arguments.Accept != null ? " [" + arguments.Accept + "]" : "").AppendLine(" [" + arguments.Cancel + "]");
                else if (alert is ActionSheetArguments sheet)
                {
                    var buttons = sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null).Select(b => "[" + b + "]");
                    screen.Append("! ").Append(sheet.Title).Append(": ").AppendLine(string.Join(" ", buttons));
                }
            }
            foreach (var dialog in AlertDialog.Shown)
            {
                var buttons = Enum.GetValues(typeof(DialogButtonType)).Cast<int>().Select(dialog.GetButton).Where(b => b != null).Select(b => " [" + b.Text + "]");
                screen.Append("! ").Append(dialog.Title).Append(": ").Append(dialog.Message).AppendLine(string.Concat(buttons));
            }
            return screen.ToString().TrimEnd();
        }
    }
}
