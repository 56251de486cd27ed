using System.Collections.Generic;
using Newtonsoft.Json;

namespace caltarix.Data
{
    /// <summary>
    /// A wheel: its question (Domanda), its answers (Elements) and its colour theme (ColorId, the
    /// Id of one of RuoteApp.Colori). Built-in wheels are not Deletable. Selected marks the wheel
    /// chosen in the list and is not kept.
    /// </summary>
    public class RuotaData
    {
        public int IdRuota { get; set; }
        public int ColorId { get; set; }
        public bool Deletable { get; set; }
        public string Domanda { get; set; }
        public List<RuotaItem> Elements { get; set; } = new List<RuotaItem>();

        [JsonIgnore]
        public bool Selected { get; set; }
    }
}
