/*
 * Static helpers for comparing, formatting, parsing and splitting times into days and weeks.
 * FormatIso8601 and both JSON parsers share one pattern, so text written by the formatter is read
 * back by the exact-parse path, with a lenient parse as fallback. Calendar helpers cut times to
 * midnight and step by whole days.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ManicTime.Client.Win.Migrator.Infrastructure
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// F digits drop trailing zeros, and K writes the offset, Z or nothing, depending on the
        /// value.
        /// </summary>
        private const string IsoDateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.FFFFFFFK";

        public static DateTime GetMinTime(DateTime time1, DateTime time2)
        {
            // On equal inputs both GetMinTime and GetMaxTime return time1.
            if (time1 > time2)
            {
                return time2;
            }

            return time1;
        }

        public static DateTime GetMaxTime(DateTime time1, DateTime time2)
        {
            if (time1 < time2)
            {
                return time2;
            }

            return time1;
        }

        public static DateTimeOffset CreateDateTimeOffset(DateTime localTime, DateTime utcTime)
        {
            // The offset is local minus UTC: local 10:00 with UTC 08:00 gives +02:00.
            // DateTimeOffset throws if this is not whole minutes or exceeds 14 hours.
            return new DateTimeOffset(localTime, localTime - utcTime);
        }

        public static string FormatIso8601(this DateTimeOffset time)
        {
            return time.ToString(IsoDateTimeFormat, CultureInfo.InvariantCulture);
        }

        public static string ToSqlString(this DateTime time)
        {
            // The cast reuses the nullable overload, whose null check can never fire from here.
            return ((DateTime?)time).ToSqlString();
        }

        public static string ToSqlString(this DateTime? time)
        {
            if (!time.HasValue)
            {
                throw new ArgumentNullException("time");
            }

            // Fractional seconds are dropped.
            return time.Value.ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string ToSqlString(this DateTimeOffset time)
        {
            return ((DateTimeOffset?)time).ToSqlString();
        }

        public static string ToSqlString(this DateTimeOffset? time)
        {
            if (!time.HasValue)
            {
                throw new ArgumentNullException("time");
            }

            // The printed clock time is the value's own local time, and the offset is not written.
            return time.Value.ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static DateTime ParseJsonDateTime(this string time)
        {
            // RoundtripKind turns a trailing Z into a Utc kind. The fallback throws on text it
            // cannot read.
            if (!DateTime.TryParseExact(time, IsoDateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime result))
            {
                return DateTime.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            return result;
        }

        public static DateTimeOffset ParseJsonDateTimeOffset(this string time)
        {
            if (!DateTimeOffset.TryParseExact(time, IsoDateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTimeOffset result))
            {
                return DateTimeOffset.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            return result;
        }

        public static TimeSpan GetDateDuration(this DateTime date, DateTime startTime, DateTime endTime)
        {
            DateTime dayStart = date.Date;
            DateTime durationStart = GetMaxTime(dayStart, startTime);
            // Clips the range to this day. Start 22:00 the day before and end 03:00 the day after
            // gives 24h. Start 10:00 and end 12:00 on the day gives 2h. A range that misses the
            // day gives a negative span.
            return GetMinTime(dayStart.AddDays(1.0), endTime) - durationStart;
        }

        public static IEnumerable<DateTime> GetDatesBetween(DateTime start, DateTime end, DayOfWeek[] daysOfWeek)
        {
            DateTime endDate = end.Date;
            // Both end dates are included. A null filter yields every date, and an empty array
            // yields none.
            for (DateTime dt = start.Date; dt <= endDate; dt = dt.AddDays(1.0))
            {
                if (daysOfWeek == null || daysOfWeek.Contains(dt.DayOfWeek))
                {
                    yield return dt;
                }
            }
        }

        public static DateTime GetWeekFirstDate(this DateTime date, DayOfWeek firstDayOfWeek)
        {
            if (date.DayOfWeek != firstDayOfWeek)
            {
                int daysBack;
                // Start Monday, date Sunday: 7 - 1 = 6 days back. Start Monday, date Tuesday: 2 -
                // 1 = 1 day back.
                if (firstDayOfWeek > date.DayOfWeek)
                {
                    daysBack = 7 - (int)(firstDayOfWeek - date.DayOfWeek);
                }
                else
                {
                    daysBack = (int)date.DayOfWeek - (int)firstDayOfWeek;
                }

                date = date.AddDays(-daysBack);
            }

            return date.Date;
        }

        public static DateTime GetMonthFirstDate(this DateTime date)
        {
            // The time of day is dropped, and the kind becomes Unspecified.
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTimeOffset GetMonthFirstDate(this DateTimeOffset date)
        {
            // The implicit conversion applies the machine's local offset, not the input's offset.
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTime GetYearFirstDate(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }
    }
}
