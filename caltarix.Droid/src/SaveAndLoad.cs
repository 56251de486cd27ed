using System.IO;
using caltarix.Common;
using Xamarin.Forms;

[assembly: Dependency(typeof(caltarix.Droid.SaveAndLoad))]
namespace caltarix.Droid
{
    /// <summary>
    /// Text files in the app's private files folder.
    /// </summary>
    public class SaveAndLoad : ISaveAndLoad
    {
        public void SaveText(string filename, string text)
        {
            File.WriteAllText(Percorso(filename), text);
        }

        /// <summary>
        /// "" for a file never saved.
        /// </summary>
        public string LoadText(string filename)
        {
            string percorso = Percorso(filename);
            return File.Exists(percorso) ? File.ReadAllText(percorso) : "";
        }

        static string Percorso(string filename)
        {
            return Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, filename);
        }
    }
}
