namespace caltarix.Data
{
    /// <summary>
    /// One answer (a slice) of a wheel.
    /// </summary>
    public class RuotaItem
    {
        public string Title { get; set; }
    }
}
