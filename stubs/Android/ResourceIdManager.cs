// Stand-in for Mono.Android: the Android workload is not on this machine, so this holds only the
// member that the head's resource designer files call.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// On a phone this maps library resource ids to the app's; here the ids are already final.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
