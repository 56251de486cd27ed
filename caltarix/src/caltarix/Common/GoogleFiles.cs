namespace caltarix.Common
{
    /// <summary>
    /// A file of the Drive folder: its name, the address of its content and its description
    /// (for the ad images, the address the ad opens).
    /// </summary>
    public class GoogleFiles
    {
        public string name { get; set; }
        public string url { get; set; }
        public string description { get; set; }
    }
}
