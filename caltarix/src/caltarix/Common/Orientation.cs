namespace caltarix.Common
{
    /// <summary>
    /// Orientation of the box SizeLabel.TextFitToContainer fills, as the int it takes.
    /// </summary>
    public static class Orientation
    {
        public const int Portrait = 0;
        public const int Landscape = 1;
    }
}
