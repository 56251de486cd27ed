// Stands in for the Plugin.Settings package (CrossSettings): values are kept in the file
// "Plugin.Settings.txt" of the phone's storage folder, read at each call, so they outlive a restart.
using caltarix.Plugins;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static SettingsImplementation Current { get; } = new SettingsImplementation();
    }

    public class SettingsImplementation
    {
        const string File = "Plugin.Settings.txt";

        public bool GetValueOrDefault(string key, bool defaultValue)
        {
            string value;
            if (PhoneStorage.Read(File).TryGetValue(key, out value))
                return bool.Parse(value);
            return defaultValue;
        }

        public bool AddOrUpdateValue(string key, bool value)
        {
            PhoneStorage.Write(File, key, value.ToString());
            return true;
        }
    }
}
