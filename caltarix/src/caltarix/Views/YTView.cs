using Xamarin.Forms;

namespace caltarix
{
    /// <summary>
    /// The YouTube player; its renderer cues the video VideoId.
    /// </summary>
    public class YTView : View
    {
        public string VideoId { get; set; }
    }
}
