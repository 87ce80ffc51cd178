/*
 * Replaceable clock: Now reads a swappable provider, Today is its date part, and AppDateTimeOffset
 * wraps the same value.
 */
using System;

namespace DravaRel.Utils.Services
{
    public static class AppDateTime
    {
        private static Func<DateTime> now = () => DateTime.Now;

        public static DateTime Now => now();

        public static DateTime Today => Now.Date;

        /// <summary>
        /// Passing null restores the system clock.
        /// </summary>
        public static void SetNow(Func<DateTime> provider) => now = provider ?? (() => DateTime.Now);
    }

    public static class AppDateTimeOffset
    {
        public static DateTimeOffset Now => new DateTimeOffset(AppDateTime.Now);
    }
}
