// A plain stand-in for Android's runtime (Mono.Android), not Xamarin's code: Android.Runtime.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// The ids of the app's Resource class are its own here: nothing to update
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
