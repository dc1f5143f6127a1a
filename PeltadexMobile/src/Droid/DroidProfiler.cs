/*
 * Wraps Android Debug method tracing and allocation counting. Every method has
 * [Conditional("PROFILE")], so calls are compiled out unless PROFILE is defined. Traces go to
 * /sdcard/traces/baseName.trace, and the folder is created first.
 */
using System.Diagnostics;

namespace Peltadex.Mobile.Droid
{
    public static class DroidProfiler
    {
        [Conditional("PROFILE")]
        public static void StartMethodTracing(string baseName)
        {
            System.IO.Directory.CreateDirectory("/sdcard/traces");
            Android.OS.Debug.StartMethodTracing("/sdcard/traces/" + baseName + ".trace");
        }

        [Conditional("PROFILE")]
        public static void StopMethodTracing()
        {
            Android.OS.Debug.StopMethodTracing();
        }

        [Conditional("PROFILE")]
        public static void StartAllocCounting()
        {
            Android.OS.Debug.StartAllocCounting();
        }
        
        [Conditional("PROFILE")]
        public static void StopAllocCounting()
        {
            Android.OS.Debug.StopAllocCounting();
        }
    }
}
