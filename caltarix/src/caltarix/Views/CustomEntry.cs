using Xamarin.Forms;

namespace caltarix
{
    /// <summary>
    /// An Entry drawn without the platform's underline (see its renderer).
    /// </summary>
    public class CustomEntry : Entry
    {
    }
}
