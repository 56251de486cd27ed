// Stands in for Android.Graphics: Color, Typeface (loaded from the app's assets) and the drawables a
// view's background holds.
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public Color(int argb) : this((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, (byte)(argb >> 24))
        {
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color Argb(int alpha, int red, int green, int blue) => new Color((byte)red, (byte)green, (byte)blue, (byte)alpha);

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public static Color Transparent => new Color(0x00000000);
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color AliceBlue => new Color(unchecked((int)0xFFF0F8FF));

        public override string ToString() => "#" + ToArgb().ToString("X8");
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }

    public class Typeface
    {
        /// <summary>
        /// Asset and Data exist only in this stub; Android's Typeface keeps neither the asset path
        /// nor the font's bytes.
        /// </summary>
        Typeface(string asset, byte[] data)
        {
            Asset = asset;
            Data = data;
        }

        /// <summary>
        /// The asset file the font was loaded from.
        /// </summary>
        public string Asset { get; }

        public byte[] Data { get; }

        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            try
            {
                using (var stream = mgr.Open(path))
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return new Typeface(path, memory.ToArray());
                }
            }
            catch (Java.IO.IOException)
            {
                throw new Java.Lang.RuntimeException("Font asset not found " + path);
            }
        }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>
    /// Unlike Android's abstract Drawable, this one can be made directly and draws nothing;
    /// ResourceId exists only here.
    /// </summary>
    public class Drawable
    {
        /// <summary>
        /// The drawable resource it was made from, 0 for one made in code.
        /// </summary>
        public int ResourceId { get; set; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }
}
