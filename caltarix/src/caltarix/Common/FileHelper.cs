/*
 * Gathers the file names that data is saved and loaded under, so every reader and writer uses the
 * same name. Dice, message and wheel settings are kept in separate files, and the favourites and
 * wheels lists are JSON.
 */
namespace caltarix.Common
{
    /// <summary>
    /// Names of the files the pages keep through ISaveAndLoad.
    /// </summary>
    public static class FileHelper
    {
        public const string COLORE_DADI = "colore_dadi.txt";
        public const string SFONDO_DADI = "sfondo_dadi.txt";
        public const string NUMERO_DADI = "numero_dadi.txt";

        public const string MESSAGGIO_FILE = "messaggio.txt";
        public const string COLORE_TESTO_FILE = "messaggio_colore_testo.txt";
        public const string COLORE_SFONDO_FILE = "messaggio_colore_sfondo.txt";
        /// <summary>
        /// The message font is kept separately for each platform.
        /// </summary>
        public const string FONT_FILE_IOS = "messaggio_font_ios.txt";
        public const string FONT_FILE_ANDROID = "messaggio_font_android.txt";

        public const string PREFERITI_FILE = "preferiti.json";
        public const string RUOTE_FILE = "ruote.json";
    }
}
