// Stand-in for Android.OS.SystemClock, the part the location stand-ins call: time since boot in nanoseconds.
namespace Android.OS
{
    public static partial class SystemClock
    {
        public static long ElapsedRealtimeNanos() { return (long)(boot.ElapsedTicks * (1e9 / System.Diagnostics.Stopwatch.Frequency)); }
    }
}
