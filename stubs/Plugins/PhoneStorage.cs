// Stands in for the phone's private storage that Plugin.Settings, Xamarin.Essentials.Preferences and
// Plugin.FirebasePushNotification keep their values in (Android SharedPreferences files).
// The storage folder is env CALTARIX_STORAGE (default "<current directory>/phone"), read at each use.
using System;
using System.Collections.Generic;
using System.IO;

namespace caltarix.Plugins
{
    /// <summary>
    /// Keeps each storage file as "key=value" lines rather than the XML files Android
    /// SharedPreferences uses; Write rereads the whole file under one lock, sets the key or removes
    /// it when the value is null, and rewrites every line.
    /// </summary>
    static class PhoneStorage
    {
        static readonly object Lock = new object();

        public static string Folder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("CALTARIX_STORAGE");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Directory.GetCurrentDirectory(), "phone");
                return folder;
            }
        }

        // One "key=value" a line.
        public static Dictionary<string, string> Read(string file)
        {
            var values = new Dictionary<string, string>();
            lock (Lock)
            {
                var path = Path.Combine(Folder, file);
                if (!File.Exists(path))
                    return values;

                foreach (var line in File.ReadAllLines(path))
                {
                    int i = line.IndexOf('=');
                    if (i > 0)
                        values[line.Substring(0, i)] = line.Substring(i + 1);
                }
            }
            return values;
        }

        public static void Write(string file, string key, string value)
        {
            lock (Lock)
            {
                var values = Read(file);
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;

                var lines = new List<string>();
                foreach (var pair in values)
                    lines.Add(pair.Key + "=" + pair.Value);

                Directory.CreateDirectory(Folder);
                File.WriteAllLines(Path.Combine(Folder, file), lines);
            }
        }
    }
}
