// Stands in for Android.Content, Android.Content.Res, Android.Content.PM and Android.Util: the app's
// context with its resources (the phone's screen metrics, the framework ids), its assets (the "Assets"
// folder next to the running assemblies), its private files folder and its system services.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.Content
{
    public class Context
    {
        public const string SensorService = "sensor";

        public Context()
        {
        }

        /// <summary>
        /// One screen, so every context shares the same resources.
        /// </summary>
        public virtual Res.Resources Resources => Res.Resources.System;

        public virtual Res.AssetManager Assets { get; } = new Res.AssetManager();

        /// <summary>
        /// The app's private files folder: "files" in the phone's storage folder (env CALTARIX_STORAGE,
        /// default "&lt;current directory&gt;/phone"); made when missing, as Android does.
        /// </summary>
        public Java.IO.File FilesDir
        {
            get
            {
                var storage = Environment.GetEnvironmentVariable("CALTARIX_STORAGE");
                if (string.IsNullOrEmpty(storage))
                    storage = Path.Combine(Directory.GetCurrentDirectory(), "phone");
                var files = Path.Combine(storage, "files");
                Directory.CreateDirectory(files);
                return new Java.IO.File(files);
            }
        }

        public virtual object GetSystemService(string name)
        {
            return name == SensorService ? Hardware.SensorManager.Default : null;
        }
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public static Resources System { get; } = new Resources();

        /// <summary>
        /// The framework's ids the app looks up by name (values of Android 10's framework).
        /// </summary>
        static readonly Dictionary<string, int> FrameworkIds = new Dictionary<string, int>
        {
            { "android:id/content", 0x01020002 },
            { "android:id/search_plate", 0x0102040a },
            { "android:id/search_src_text", 0x0102040b },
        };

        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();

        /// <summary>
        /// name is "package:type/name", or "type/name" / "name" with defType and defPackage. 0 when
        /// there is no such resource.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (!name.Contains(":"))
                name = defPackage + ":" + name;
            if (!name.Contains("/"))
                name = name.Replace(":", ":" + defType + "/");
            return FrameworkIds.TryGetValue(name, out int id) ? id : 0;
        }

        public Graphics.Drawables.Drawable GetDrawable(int id)
        {
            return new Graphics.Drawables.Drawable { ResourceId = id };
        }
    }

    public class AssetManager
    {
        /// <summary>
        /// Opens a file of the app's assets: the "Assets" folder next to the running assemblies.
        /// </summary>
        public Stream Open(string fileName)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Assets", fileName);
            if (!File.Exists(path))
                throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(path);
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5,
        SensorLandscape = 6,
        SensorPortrait = 7,
        ReverseLandscape = 8,
        ReversePortrait = 9,
        FullSensor = 10,
        UserLandscape = 11,
        UserPortrait = 12,
        FullUser = 13,
        Locked = 14,
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
    }
}

namespace Android.Util
{
    /// <summary>
    /// The phone's screen: 360x640 dp at density 3 (480 dpi), so 1080x1920 pixels in portrait.
    /// </summary>
    public class DisplayMetrics
    {
        public float Density { get; set; } = 3f;
        public float ScaledDensity { get; set; } = 3f;
        public int DensityDpi { get; set; } = 480;
        public float Xdpi { get; set; } = 480f;
        public float Ydpi { get; set; } = 480f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5,
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In: return value * metrics.Xdpi;
                case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
                default: return value;
            }
        }
    }
}
