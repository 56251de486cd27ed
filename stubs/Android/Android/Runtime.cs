// Stands in for Android.Runtime (the Xamarin.Android runtime): the handle ownership of bound objects and
// the resource id manager the generated Resource classes call.
namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// Android updates the ids of library resources to the app's here. The app's ids are the ones
        /// aapt wrote into Resource, with no library to merge, so nothing changes.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
