using System.Collections.Generic;

namespace caltarix.Data
{
    /// <summary>
    /// The hourglass colours. Id 10 is ClessidraPage's own default.
    /// </summary>
    public static class ClessidraApp
    {
        public const int DEFAULT_ID = 10;

        public static List<ClessidraColore> Colori { get; } = new List<ClessidraColore>
        {
            Colore(0, "F28B82", "C62828", "FFD54F"),
            Colore(1, "FFB74D", "E65100", "FFF176"),
            Colore(2, "FFF176", "F9A825", "FF7043"),
            Colore(3, "AED581", "558B2F", "FFEB3B"),
            Colore(4, "80CBC4", "00796B", "FFCC80"),
            Colore(5, "81D4FA", "0277BD", "FFF59D"),
            Colore(6, "90CAF9", "1565C0", "FFAB91"),
            Colore(7, "CE93D8", "6A1B9A", "A5D6A7"),
            Colore(8, "F48FB1", "AD1457", "B3E5FC"),
            Colore(9, "BCAAA4", "5D4037", "FFE082"),
            Colore(DEFAULT_ID, "F2AD7D", "C96218", "C9FF18"),
            Colore(11, "E0E0E0", "616161", "80DEEA"),
        };

        /// <summary>
        /// The index in Colori of the colour with this id; the default colour's index for an id
        /// that no colour has.
        /// </summary>
        public static int IndexFromId(int id)
        {
            int i = Colori.FindIndex(c => c.Id == id);
            return i >= 0 ? i : Colori.FindIndex(c => c.Id == DEFAULT_ID);
        }

        private static ClessidraColore Colore(int id, string light, string dark, string grain)
        {
            return new ClessidraColore() { Id = id, LightColor = light, DarkColor = dark, GrainColor = grain };
        }
    }
}
