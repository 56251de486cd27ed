// Stands in for the services Xamarin.Forms.Platform.Android gives Xamarin.Forms (AndroidPlatformServices,
// AndroidTicker, AndroidDeviceInfo, Deserializer, ResourcesProvider): the UI thread and its timers, the
// animation ticker, the browser, font sizes, a plain text-size estimate in place of Android's measuring,
// the screen, Application.Properties kept in a file of the phone's storage folder, the app's isolated storage
// (a folder there), and the system styles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    class AndroidPlatformServices : IPlatformServices
    {
        readonly UiThread ui;
        readonly FormsAppCompatActivity activity;

        public AndroidPlatformServices(UiThread ui, global::Android.Content.Context context)
        {
            this.ui = ui;
            activity = context as FormsAppCompatActivity;
        }

        public bool IsInvokeRequired => !ui.IsCurrent;

        /// <summary>
        /// The theme is fixed at Light in this stub, unlike Xamarin.Forms on Android, which follows
        /// the device's night mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => ui.Post(action);

        public Ticker CreateTicker() => new AndroidTicker(ui);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                default:
                    return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default in this stub, while Xamarin.Forms on Android resolves the
        /// Android system color names it knows.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorageFile();

        /// <summary>
        /// The browser opens the address: the phone shows it.
        /// </summary>
        public void OpenUriAction(Uri uri) => activity?.Platform?.OpenedUris.Add(uri.ToString());

        public void StartTimer(TimeSpan interval, Func<bool> callback) => ui.StartTimer(interval, callback);

        public void QuitApplication() => activity?.Finish();

        /// <summary>
        /// What Android's measuring of the native view would give, estimated plainly from the text:
        /// a character is 0.55 of the font size wide, a line 1.2 of it high; text wraps at the width.
        /// An image is a 48 dp square.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = null;
            double fontSize = 14, padW = 0, padH = 0, minW = 0, minH = 0;
            switch (view)
            {
                case Label label:
                    text = label.FormattedText?.ToString() ?? label.Text;
                    fontSize = label.FontSize;
                    break;
                case Button button:
                    text = button.Text;
                    fontSize = button.FontSize;
                    padW = 32;
                    padH = 28;
                    minW = 88;
                    minH = 48;
                    break;
                case Entry entry:
                    text = (string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text) ?? "";
                    fontSize = entry.FontSize;
                    padW = 8;
                    padH = 26;
                    break;
                case Editor editor:
                    text = (string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text) ?? "";
                    fontSize = editor.FontSize;
                    padW = 8;
                    padH = 26;
                    break;
                case SearchBar searchBar:
                    text = searchBar.Text ?? searchBar.Placeholder;
                    fontSize = searchBar.FontSize;
                    padW = 48;
                    minH = 48;
                    break;
                case Picker picker:
                    text = picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : picker.Title;
                    fontSize = picker.FontSize;
                    padW = 8;
                    padH = 26;
                    break;
                case Image image when image.Source != null:
                case ImageButton imageButton when imageButton.Source != null:
                    // The art is missing: a blank square placeholder.
                    return new SizeRequest(new Size(48, 48));
                case Switch _:
                case CheckBox _:
                case ActivityIndicator _:
                    return new SizeRequest(new Size(48, 48));
            }
            if (text == null)
                return new SizeRequest(new Size(minW, minH));

            double width = 0;
            double lines = 0;
            foreach (var line in text.Split('\n'))
            {
                double w = line.Length * fontSize * 0.55;
                double room = widthConstraint - padW;
                double n = room > 0 && w > room ? Math.Ceiling(w / room) : 1;
                width = Math.Max(width, Math.Min(w, room > 0 ? room : w));
                lines += n;
            }
            var size = new Size(Math.Max(width + padW, minW), Math.Max(lines * fontSize * 1.2 + padH, minH));
            return new SizeRequest(size);
        }
    }

    /// <summary>
    /// Animations: while enabled, signals every 16 ms on the UI thread.
    /// </summary>
    class AndroidTicker : Ticker
    {
        readonly UiThread ui;
        int running;

        public AndroidTicker(UiThread ui)
        {
            this.ui = ui;
        }

        protected override void EnableTimer()
        {
            int run = ++running;
            ui.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (run != running)
                    return false;
                SendSignals(-1);
                return run == running;
            });
        }

        protected override void DisableTimer()
        {
            running++;
        }
    }

    class AndroidDeviceInfo : DeviceInfo
    {
        Size pixelScreenSize, scaledScreenSize;
        double scalingFactor;

        public override Size PixelScreenSize => pixelScreenSize;

        public override Size ScaledScreenSize => scaledScreenSize;

        public override double ScalingFactor => scalingFactor;

        public void SetScreen(double widthPixels, double heightPixels, double density)
        {
            scalingFactor = density;
            pixelScreenSize = new Size(widthPixels, heightPixels);
            scaledScreenSize = new Size(widthPixels / density, heightPixels / density);
            CurrentOrientation = widthPixels > heightPixels ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
            OnPropertyChanged(nameof(PixelScreenSize));
            OnPropertyChanged(nameof(ScaledScreenSize));
        }
    }

    /// <summary>
    /// The app's isolated storage (UriImageSource keeps its image cache there): the "files" folder of the phone's
    /// storage folder (env CALTARIX_STORAGE, default "&lt;current directory&gt;/phone"), read at each use.
    /// </summary>
    class IsolatedStorageFile : IIsolatedStorageFile
    {
        static string Full(string path)
        {
            var storage = Environment.GetEnvironmentVariable("CALTARIX_STORAGE");
            if (string.IsNullOrEmpty(storage))
                storage = Path.Combine(Directory.GetCurrentDirectory(), "phone");
            return Path.Combine(storage, "files", path);
        }

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult((DateTimeOffset)File.GetLastWriteTimeUtc(Full(path)));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>
    /// Application.Properties, kept in "PropertyStore.forms" of the phone's storage folder (env
    /// CALTARIX_STORAGE, default "&lt;current directory&gt;/phone").
    /// </summary>
    class Deserializer : IDeserializer
    {
        static string PropertyStore
        {
            get
            {
                var storage = Environment.GetEnvironmentVariable("CALTARIX_STORAGE");
                if (string.IsNullOrEmpty(storage))
                    storage = Path.Combine(Directory.GetCurrentDirectory(), "phone");
                return Path.Combine(storage, "PropertyStore.forms");
            }
        }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = null;
            if (File.Exists(PropertyStore))
            {
                using (var stream = File.OpenRead(PropertyStore))
                    properties = (IDictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream);
            }
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PropertyStore));
            using (var stream = File.Create(PropertyStore))
                new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }

    class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = Style(NamedSize.Title);
            resources[Device.Styles.SubtitleStyleKey] = Style(NamedSize.Subtitle);
            resources[Device.Styles.BodyStyleKey] = Style(NamedSize.Body);
            resources[Device.Styles.CaptionStyleKey] = Style(NamedSize.Caption);
            resources[Device.Styles.ListItemTextStyleKey] = Style(NamedSize.Medium);
            resources[Device.Styles.ListItemDetailTextStyleKey] = Style(NamedSize.Small);
            return resources;
        }

        static Style Style(NamedSize size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
            return style;
        }
    }
}
