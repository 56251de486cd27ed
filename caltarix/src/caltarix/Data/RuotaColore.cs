using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace caltarix.Data
{
    /// <summary>
    /// A colour theme for a wheel: its slices take Tinte in turn. Checked marks the theme chosen
    /// in the list and tells the list when it changes.
    /// </summary>
    public class RuotaColore : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _checked;

        public int Id { get; set; }
        public List<Color> Tinte { get; set; }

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
