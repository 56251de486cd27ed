using System.ComponentModel;

namespace caltarix.Data
{
    /// <summary>
    /// A colour of the hourglass: the sand (LightColor), its shade (DarkColor) and the falling
    /// grains (GrainColor), as hex without '#'. Checked marks the colour chosen in the list and
    /// tells the list when it changes.
    /// </summary>
    public class ClessidraColore : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _checked;

        public int Id { get; set; }
        public string LightColor { get; set; }
        public string DarkColor { get; set; }
        public string GrainColor { get; set; }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Checked)));
            }
        }
    }
}
