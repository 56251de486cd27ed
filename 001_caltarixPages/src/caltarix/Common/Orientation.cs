namespace caltarix.Common
{
    /// <summary>
    /// Orientation of the box SizeLabel.TextFitToContainer fills. Plain int values, because
    /// callers pass both these names and the number itself (DadoPage passes 1).
    /// </summary>
    public static class Orientation
    {
        public const int Portrait = 0;
        public const int Landscape = 1;
    }
}
