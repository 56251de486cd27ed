using System;
using System.IO;
using System.Reflection;
using SkiaSharp;
using Xamarin.Forms;

namespace caltarix
{
    /// <summary>
    /// A Label drawn with the font file FontFile (one of the app's fonts, e.g.
    /// "LuckiestGuyRegular.ttf") whose text can be made as large as a box allows.
    /// </summary>
    public class SizeLabel : Label
    {
        public static readonly BindableProperty FontFileProperty =
            BindableProperty.Create(nameof(FontFile), typeof(string), typeof(SizeLabel), "LuckiestGuyRegular.ttf");

        public string FontFile
        {
            get { return (string)GetValue(FontFileProperty); }
            set { SetValue(FontFileProperty, value); }
        }

        /// <summary>
        /// Sets FontSize to the largest whole size at which Text, wrapped at word breaks into lines
        /// of the box's width, fits the box (width x height, in element units). The box already
        /// has the shape of the orientation (Common.Orientation), so the fit is the same for both.
        /// A box not yet laid out (no size) leaves FontSize as it is.
        /// </summary>
        public void TextFitToContainer(int width, int height, int orientation)
        {
            if (width <= 0 || height <= 0 || String.IsNullOrEmpty(Text))
                return;

            using (SKPaint paint = new SKPaint() { Typeface = LoadTypeface() })
            {
                int min = 1;
                int max = height;
                while (min < max)
                {
                    int size = (min + max + 1) / 2;
                    if (Fits(paint, size, width, height))
                        min = size;
                    else
                        max = size - 1;
                }
                FontSize = min;
            }
        }

        bool Fits(SKPaint paint, int size, int width, int height)
        {
            paint.TextSize = size;
            int lines = 0;

            foreach (string paragraph in Text.Replace("\r", "").Split('\n'))
            {
                string line = "";
                foreach (string word in paragraph.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (paint.MeasureText(word) > width)
                        return false;

                    string longer = line == "" ? word : line + " " + word;
                    if (paint.MeasureText(longer) <= width)
                    {
                        line = longer;
                    }
                    else
                    {
                        lines++;
                        line = word;
                    }
                }
                lines++;
            }

            return lines * paint.FontSpacing <= height;
        }

        /// <summary>
        /// The font is read from the app's embedded fonts (caltarix.Font.FontFile); a file that
        /// is missing or is no font gives the default typeface.
        /// </summary>
        SKTypeface LoadTypeface()
        {
            using (Stream stream = typeof(SizeLabel).GetTypeInfo().Assembly.GetManifestResourceStream("caltarix.Font." + FontFile))
            {
                SKTypeface typeface = null;
                if (stream != null)
                    typeface = SKTypeface.FromData(SKData.Create(stream));
                return typeface ?? SKTypeface.FromFamilyName(null);
            }
        }
    }
}
