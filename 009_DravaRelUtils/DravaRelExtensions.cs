/*
 * Stateless extension helpers grouped by target type. They cover date arithmetic and range checks,
 * string casing and URI parsing, list editing and ordered insertion, sequence utilities,
 * reflection-based member assignment and task continuations. Each method works only on its
 * arguments, apart from the age calculation, which reads the app's current date.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using DravaRel.Utils.Helpers;

namespace DravaRel.Utils
{
    public static class DravaRelDateTimeExtensions
    {
        /// <summary>
        /// Returns the last tick of the same calendar day: a Tuesday at 14:00 gives that Tuesday at
        /// 23:59:59.9999999, one tick before the next midnight.
        /// </summary>
        public static DateTime EndOfDay(this DateTime date) => date.Date.AddDays(1).AddTicks(-1);

        /// <summary>
        /// Invariant culture keeps the year-month-day text independent of device settings.
        /// </summary>
        public static string ToZenDateString(this DateTime date) => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        /// <summary>
        /// Both bounds are inclusive.
        /// </summary>
        public static bool FallsWithin(this DateTime date, DateTime begin, DateTime end) => begin <= date && date <= end;

        /// <summary>
        /// A null period yields false.
        /// </summary>
        public static bool FallsWithin(this DateTime date, Period period) => period != null && date.FallsWithin(period.Begin, period.End);

        /// <summary>
        /// Saturday moves two days and Sunday one, both landing on Monday with the time of day
        /// kept; weekdays come back unchanged.
        /// </summary>
        public static DateTime CurrentOrNextBusinessDay(this DateTime date)
        {
            while (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
            {
                date = date.AddDays(1);
            }
            return date;
        }

        /// <summary>
        /// Starts at the Begin of the week period built for begin, then yields that value and every
        /// seventh day after it that is not past end. If end is before the start, the sequence is
        /// empty.
        /// </summary>
        public static IEnumerable<DateTime> DetermineWeeks(this DateTime begin, DateTime end)
        {
            var monday = Period.CreateWeekStartingMonday(begin).Begin;
            for (var week = monday; week <= end; week = week.AddDays(7))
            {
                yield return week;
            }
        }

        public static int CalculateAge(this DateTime birthDate)
        {
            var today = Services.AppDateTime.Today;
            var age = today.Year - birthDate.Year;
            // Subtracts one while this year's birthday is still ahead. Born on 10 June and checked
            // on 1 March twenty-four years later, the difference is 24. Shifting today back 24
            // years gives 1 March, which is before the birthday, so the age is 23.
            if (birthDate.Date > today.AddYears(-age))
            {
                age--;
            }
            return age;
        }

        /// <summary>
        /// On a tie the first value is returned.
        /// </summary>
        public static TimeSpan Min(this TimeSpan value, TimeSpan other) => value <= other ? value : other;

        public static TimeSpan Max(this TimeSpan value, TimeSpan other) => value >= other ? value : other;
    }

    public static class DravaRelStringExtensions
    {
        /// <summary>
        /// Null or empty strings come back unchanged. A null culture falls back to the current
        /// culture, which decides casing for letters such as the Turkish i.
        /// </summary>
        public static string FirstCharToUpper(this string value, CultureInfo culture)
            => string.IsNullOrEmpty(value) ? value : char.ToUpper(value[0], culture ?? CultureInfo.CurrentCulture) + value.Substring(1);

        public static string FirstCharToLower(this string value, CultureInfo culture)
            => string.IsNullOrEmpty(value) ? value : char.ToLower(value[0], culture ?? CultureInfo.CurrentCulture) + value.Substring(1);

        public static string SanitizeHtml(this string html) => HtmlSanitizer.Sanitize(html);

        public static int StripIntFromLastSegment(this string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentException("Geen uri opgegeven", nameof(uri));
            }
            // Drops the query and trailing slashes, then takes the text after the last slash.
            // 'items/42/?x=1' gives '42' and returns 42, while a non-numeric last segment returns
            // 0.
            var segment = uri.Split('?')[0].TrimEnd('/').Split('/').Last();
            return int.TryParse(segment, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) ? id : 0;
        }
    }

    public static class DravaRelCollectionExtensions
    {
        public static void EditItem<T>(this IList<T> list, T item, Action<T> editAction)
        {
            // Uses the list's IndexOf, so equality is that of T; when nothing matches, the action
            // is not called.
            var index = list.IndexOf(item);
            if (index >= 0)
            {
                editAction(list[index]);
            }
        }

        public static void EditItem<T>(this IList<T> list, Func<IEnumerable<T>, T> findItem, Action<T> editAction)
        {
            // The finder receives the whole list, and a null result skips the edit. For a
            // non-nullable value type the comparison with null is always true, so the action
            // always runs.
            var found = findItem(list);
            if (found != null)
            {
                editAction(found);
            }
        }

        /// <summary>
        /// An item that IndexOf does not find is appended at the end without the action; an
        /// existing one is edited in place.
        /// </summary>
        public static void CreateOrEditItem<T>(this IList<T> list, T item, Action<T> editAction)
        {
            var index = list.IndexOf(item);
            if (index >= 0)
            {
                editAction(list[index]);
            }
            else
            {
                list.Add(item);
            }
        }

        public static void InsertSorted<T>(this IList<T> list, T item) => list.InsertSorted(item, Comparer<T>.Default);

        public static void InsertSorted<T>(this IList<T> list, T item, IComparer<T> comparer)
        {
            var index = 0;
            // Walks past every element less than or equal to the item, so equal items keep
            // insertion order, and the list must already be sorted by the same comparer. For [1,
            // 3, 3, 5] and a new 3, it goes at index 3, after both existing threes.
            while (index < list.Count && comparer.Compare(list[index], item) <= 0)
            {
                index++;
            }
            list.Insert(index, item);
        }

        /// <summary>
        /// Lazily places the separator only between items, never before the first or after the
        /// last; an empty source yields nothing.
        /// </summary>
        public static IEnumerable<T> Intersperse<T>(this IEnumerable<T> source, T separator)
        {
            var first = true;
            foreach (var item in source)
            {
                if (!first)
                {
                    yield return separator;
                }
                first = false;
                yield return item;
            }
        }
    

        /// <summary>
        /// Evaluates the predicate once per item and returns the matches first and the rest second,
        /// each in source order.
        /// </summary>
        public static (List<T>, List<T>) Split<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var matching = new List<T>();
            var rest = new List<T>();
            foreach (var item in source)
            {
                (predicate(item) ? matching : rest).Add(item);
            }
            return (matching, rest);
        }

        public static void SetPropertyValue<T, TValue>(this T target, Expression<Func<T, TValue>> memberLambda, TValue value)
        {
            // Accepts only a body that is a direct member access such as x => x.Name; any other
            // body throws ArgumentException.
            var member = (memberLambda.Body as MemberExpression)?.Member
                ?? throw new ArgumentException("Geen property-expressie", nameof(memberLambda));
            if (member is PropertyInfo property)
            {
                property.SetValue(target, value);
            }
            else
            {
                ((FieldInfo)member).SetValue(target, value);
            }
        }

        /// <summary>
        /// Applies the selector once the task completes; an exception from the task reaches the
        /// caller unchanged.
        /// </summary>
        public static async Task<TResult> Select<T, TResult>(this Task<T> task, Func<T, TResult> selector)
            => selector(await task.ConfigureAwait(false));

        /// <summary>
        /// Any exception from the task, including cancellation, is handed to the handler instead of
        /// being rethrown. The returned task completes when the handler's task does.
        /// </summary>
        public static async Task HandleException(this Task task, Func<Exception, Task> onError)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                await onError(ex).ConfigureAwait(false);
            }
        }

        public static async Task HandleException(this Task task, Action<Exception> onError)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                onError(ex);
            }
        }

        /// <summary>
        /// Steps back 0 to 6 days to the most recent firstDay and drops the time. With Monday
        /// first, a Wednesday goes back (3 - 1 + 7) % 7 = 2 days. The +7 keeps the remainder
        /// non-negative: Sunday gives (0 - 1 + 7) % 7 = 6.
        /// </summary>
        public static DateTime StartOfWeek(this DateTime date, DayOfWeek firstDay)
            => date.Date.AddDays(-(((int)date.DayOfWeek - (int)firstDay + 7) % 7));
    }
}
