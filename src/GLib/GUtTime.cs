using System;

namespace GLib
{
    /// <summary>
    /// Conversions between Unix times (seconds since 1970-01-01 UTC) and DateTime.
    /// </summary>
    public static class GUtTime
    {
        private static readonly DateTime s_Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seconds from the epoch to the time; a local or unspecified time is taken as local.
        /// </summary>
        public static long DataTimeToUnixTime(DateTime time)
        {
            return (long)(time.ToUniversalTime() - s_Epoch).TotalSeconds;
        }

        /// <summary>
        /// The local time of a Unix time.
        /// </summary>
        public static DateTime UnixTimeToDateTime(long time)
        {
            return s_Epoch.AddSeconds(time).ToLocalTime();
        }

        public static DateTime TimeStampToLocalTime(this long time)
        {
            return UnixTimeToDateTime(time);
        }

        /// <summary>
        /// Sets localTime to the local time of a C time_t value (a Unix time).
        /// </summary>
        public static void CTimeToLocalTime(long time, ref DateTime localTime)
        {
            localTime = UnixTimeToDateTime(time);
        }
    }
}
