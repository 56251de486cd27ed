// Stands in for the device calls of Xamarin.Essentials (its netstandard build throws for each of them):
// DeviceInfo.Platform is Android (this is the Android app); Preferences are kept in the file
// "Xamarin.Essentials.Preferences.txt" of the phone's storage folder; DeviceDisplay.KeepScreenOn is kept;
// Permissions are Denied until the app requests them, and the stand-in phone's user grants every request.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using caltarix.Plugins;

namespace Xamarin.Essentials
{
    public enum DevicePlatform
    {
        Android,
        iOS
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
    }

    public static class Preferences
    {
        const string File = "Xamarin.Essentials.Preferences.txt";

        public static bool ContainsKey(string key)
        {
            return PhoneStorage.Read(File).ContainsKey(key);
        }

        public static void Set(string key, bool value)
        {
            PhoneStorage.Write(File, key, value.ToString());
        }
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public static class Permissions
    {
        static readonly HashSet<Type> granted = new HashSet<Type>();

        public abstract class BasePermission
        {
        }

        public class Microphone : BasePermission
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            lock (granted)
            {
                return Task.FromResult(granted.Contains(typeof(TPermission)) ? PermissionStatus.Granted : PermissionStatus.Denied);
            }
        }

        // Android shows a rationale only after the user has refused once; the stand-in user never refuses.
        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new()
        {
            return false;
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            lock (granted)
            {
                granted.Add(typeof(TPermission));
            }
            return Task.FromResult(PermissionStatus.Granted);
        }
    }
}
