using System;

namespace NCheckBioAttendance.Util
{
    public static class DateTimeExtension
    {
        /// <summary>
        /// The time in this machine's time zone (a time of unspecified kind is taken as already local).
        /// </summary>
        public static DateTime ToSystemTimeZone(this DateTime value)
        {
            return TimeZoneInfo.ConvertTime(value, TimeZoneInfo.Local);
        }
    }
}
