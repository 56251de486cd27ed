// Stands in for Android.OS: the saved-state Bundle and the platform version (Android 10, API 29).
namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }
}
