using caltarix.Common;
using Xamarin.Forms;

[assembly: Dependency(typeof(caltarix.Droid.Dpi))]
namespace caltarix.Droid
{
    /// <summary>
    /// The screen's dots per inch along its height, where the ruler measures.
    /// </summary>
    public class Dpi : IDpi
    {
        public float GetDpi()
        {
            return Android.App.Application.Context.Resources.DisplayMetrics.Ydpi;
        }
    }
}
