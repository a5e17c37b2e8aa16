using System;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Conversions between the instrument's time stamps (seconds since 2000-01-01 00:00 UTC) and local
    /// dates, the time-zone byte of a log setup, and the log file extension.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Seconds since 2000-01-01 UTC as a local date. 0 is local 2000-01-01 00:00, the instrument's
        /// "no time" value.
        /// </summary>
        public static DateTime GetLocalDateFromTotalSecondsUTC(uint utcSecs)
        {
            if (utcSecs == 0)
            {
                return new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Local);
            }
            return new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(utcSecs).ToLocalTime();
        }

        /// <summary>
        /// A local date as whole seconds since 2000-01-01 UTC. Local 2000-01-01 00:00 (also the value
        /// GetLocalDateFromTotalSecondsUTC gives for 0) is 0.
        /// </summary>
        public static uint GetTotalSecondsUTCFromLocalDate(DateTime localDate)
        {
            if (localDate.Equals(new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Local)))
            {
                return 0;
            }
            return (uint)(localDate.ToUniversalTime() - new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>
        /// The PC's current UTC offset as the log's time-zone byte, as the log file parser reads it:
        /// bit 7 = negative, bits 5-2 = whole hours, bits 1-0 = quarter hours. UTC-5:30 gives 0x96.
        /// </summary>
        public static byte GetTimeZoneIDFromSystem()
        {
            TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            int quarters = (int)Math.Abs(Math.Round(offset.TotalMinutes / 15));
            byte tzID = (byte)((((quarters / 4) & 0x0F) << 2) | (quarters % 4));
            if (offset < TimeSpan.Zero)
            {
                tzID |= 0x80;
            }
            return tzID;
        }
    }
}
