namespace caltarix.Common
{
    /// <summary>
    /// The answer of the fan-art site's token request.
    /// </summary>
    public class WpUser
    {
        public string token { get; set; }
    }
}
