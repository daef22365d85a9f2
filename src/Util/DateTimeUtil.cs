using System;

namespace MimeTor.Util
{
    public sealed class DateTimeUtil
    {
        public static DateTimeUtil Main { get { return Nested.Main; } }
        private sealed class Nested
        {
            static Nested() { }
            internal static readonly DateTimeUtil Main = new DateTimeUtil();
        }

        private DateTimeUtil() { }

        /// <summary>
        /// Offset in whole hours, e.g. -5 in winter and -4 in summer.
        /// </summary>
        public int EasternTimezoneOffsetFromUTC
        {
            get => EasternTimezoneOffsetFromDate(DateTime.UtcNow);
        }

        public int EasternTimezoneOffsetFromLocalTime
        {
            get => EasternTimezoneOffsetFromDate(DateTime.Now);
        }

        public int EasternTimezoneOffsetFromDate(DateTime date)
        {
            // Hours drops any minutes part of the offset, so only whole-hour offsets come through
            // intact.
            return LaunchTimeZoneInfo().GetUtcOffset(date).Hours;
        }

        /// <summary>
        /// Current Eastern wall-clock time, e.g. 15:00 UTC plus -4 gives 11:00. The result keeps
        /// DateTimeKind.Utc even though it is no longer UTC.
        /// </summary>
        public DateTime GetJeffTime()
        {
            return DateTime.UtcNow.AddHours(EasternTimezoneOffsetFromUTC);
        }

        /// <summary>
        /// Windows-style id first, then the IANA id for platforms that only know the latter. If
        /// neither exists, the second lookup throws.
        /// </summary>
        public TimeZoneInfo LaunchTimeZoneInfo()
        {
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
            }
            catch (TimeZoneNotFoundException)
            {
                return TimeZoneInfo.FindSystemTimeZoneById("America/New_York");
            }
        }


        /// <summary>
        /// Adjusts a publish date to represent the moment that it should be posted
        /// to an international audience. The TableUpdate services's resulting
        /// sermons should be published based on the local time zone of Jeffersonville,
        /// Indiana, since that location represents the origin of the TableUpdate
        /// service.
        /// </summary>
        /// <param name="date">Publication date of a sermon or other uploaded resource.</param>
        /// <returns></returns>
        public DateTime PublishDateBasedOnLaunchTimezone(DateTime date)
        {
            var now = DateTimeOffset.UtcNow;
            var launchOffset = LaunchTimeZoneInfo().GetUtcOffset(now);
            var localOffset = TimeZoneInfo.Local.GetUtcOffset(now);
            // Example: Eastern at -4 and a device at +2 give diff -6h, so the date moves six hours
            // later. The offsets are taken at the current moment, not at the given date.
            var diff = launchOffset - localOffset;
            return date.Subtract(diff);
        }
    }
}
