namespace caltarix
{
    /// <summary>
    /// One fan-art image as the fan-art site lists it: the addresses of its thumbnail and full
    /// size image, and its author.
    /// </summary>
    public class WPImage
    {
        public ImageMeta fanart_image_meta_fields { get; set; }
        public FanartMeta fanart_meta_fields { get; set; }

        public class ImageMeta
        {
            public ImageSize thumbnail { get; set; }
            public ImageSize full { get; set; }
        }

        public class ImageSize
        {
            public string source_url { get; set; }
        }

        public class FanartMeta
        {
            public string autore { get; set; }
        }
    }
}
