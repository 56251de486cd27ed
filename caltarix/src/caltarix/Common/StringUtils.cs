using System;
using Xamarin.Forms;

namespace caltarix.Common
{
    public static class StringUtils
    {
        /// <summary>
        /// The colour as "#AARRGGBB", the form Color.FromHex reads back. Color.Default has no
        /// components, so it gives "": the pages read "" as "nothing saved" and keep their own
        /// default colour.
        /// </summary>
        public static string GetHexString(this Color color)
        {
            if (color == Color.Default)
                return "";

            return String.Format("#{0:X2}{1:X2}{2:X2}{3:X2}",
                (int)Math.Round(color.A * 255),
                (int)Math.Round(color.R * 255),
                (int)Math.Round(color.G * 255),
                (int)Math.Round(color.B * 255));
        }
    }
}
