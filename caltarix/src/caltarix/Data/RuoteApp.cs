using System;
using System.Collections.Generic;
using System.Linq;
using caltarix.Common;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace caltarix.Data
{
    /// <summary>
    /// The wheels and the colour themes. The wheels are kept as JSON in the file RUOTE_FILE
    /// through ISaveAndLoad: the pages change Ruote and then call Save. The first wheels are the
    /// app's own examples, which cannot be deleted; new wheels are added at the end.
    /// </summary>
    public static class RuoteApp
    {
        private static List<RuotaData> ruote;
        private static Application loadedFor;

        /// <summary>
        /// Ids are their index in the list.
        /// </summary>
        public static List<RuotaColore> Colori { get; } = new List<RuotaColore>
        {
            Colore(0, "E53935", "FB8C00", "FDD835", "43A047", "1E88E5", "8E24AA"),
            Colore(1, "2774A0", "6AC7FD", "234D98", "A5DCFE"),
            Colore(2, "FFA956", "FF7043", "FFD54F", "F4511E"),
            Colore(3, "A773DD", "7E57C2", "CE93D8", "5E35B1"),
            Colore(4, "66BB6A", "2E7D32", "AED581", "9CCC65"),
            Colore(5, "F06292", "FFB74D", "4DD0E1", "AED581"),
        };

        /// <summary>
        /// Read from the file once for each start of the app (each Application).
        /// </summary>
        public static List<RuotaData> Ruote
        {
            get
            {
                if (ruote == null || loadedFor != Application.Current)
                {
                    loadedFor = Application.Current;
                    string text = DependencyService.Get<ISaveAndLoad>().LoadText(FileHelper.RUOTE_FILE);
                    ruote = String.IsNullOrEmpty(text) ? null : JsonConvert.DeserializeObject<List<RuotaData>>(text);
                    if (ruote == null || ruote.Count == 0)
                        ruote = Esempi();
                }
                return ruote;
            }
        }

        public static void Save()
        {
            DependencyService.Get<ISaveAndLoad>().SaveText(FileHelper.RUOTE_FILE, JsonConvert.SerializeObject(Ruote));
        }

        /// <summary>
        /// Drops the wheels left unfinished (no question or fewer than 2 answers), as CreaRuota's
        /// back does when the user leaves one.
        /// </summary>
        public static void Clean()
        {
            if (Ruote.RemoveAll(r => r.Deletable && (r.Elements.Count < 2 || String.IsNullOrWhiteSpace(r.Domanda))) > 0)
                Save();
        }

        private static List<RuotaData> Esempi()
        {
            return new List<RuotaData>
            {
                Esempio(0, 0, "Cosa facciamo oggi?", "Disegno", "Sfida", "Ricetta", "Esperimento", "Gioco da tavolo", "Caccia al tesoro"),
                Esempio(1, 2, "Chi inizia?", "Il più giovane", "Il più grande", "Chi ha girato la ruota", "Chi è alla sua destra", "Chi è alla sua sinistra"),
                Esempio(2, 3, "Sì o no?", "Sì", "No", "Forse", "Chiedi di nuovo"),
            };
        }

        private static RuotaData Esempio(int id, int colorId, string domanda, params string[] risposte)
        {
            return new RuotaData()
            {
                IdRuota = id,
                ColorId = colorId,
                Deletable = false,
                Domanda = domanda,
                Elements = risposte.Select(t => new RuotaItem() { Title = t }).ToList()
            };
        }

        private static RuotaColore Colore(int id, params string[] tinte)
        {
            return new RuotaColore() { Id = id, Tinte = tinte.Select(t => Color.FromHex(t)).ToList() };
        }
    }
}
