using Xamarin.Forms;

namespace caltarix
{
    /// <summary>
    /// A Label whose Text is HTML.
    /// </summary>
    public class HtmlLabel : Label
    {
        public HtmlLabel()
        {
            TextType = TextType.Html;
        }
    }
}
