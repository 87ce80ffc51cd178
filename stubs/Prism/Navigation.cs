// Stand-in for Prism (not served): Prism.Common parameters and the Prism.Navigation interfaces the view models
// implement. Parameters keep their insertion order; typed lookups convert strings/numbers/enums where they can.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Prism.Common
{
    public interface IParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);
        bool ContainsKey(string key);
        int Count { get; }
        IEnumerable<string> Keys { get; }
        object this[string key] { get; }
        T GetValue<T>(string key);
        bool TryGetValue<T>(string key, out T value);
    }

    public abstract class ParametersBase : IParameters
    {
        private readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();

        public int Count => entries.Count;

        public IEnumerable<string> Keys => entries.Select(e => e.Key).ToList();

        public object this[string key] => TryFind(key, out object value) ? value : null;

        public void Add(string key, object value) => entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => TryFind(key, out _);

        /// <summary>
        /// A missing key and a value that cannot be converted both give default(T) here; real Prism
        /// throws InvalidCastException when the key exists but its value cannot be converted.
        /// </summary>
        public T GetValue<T>(string key) => TryGetValue(key, out T value) ? value : default;

        public bool TryGetValue<T>(string key, out T value)
        {
            value = default;
            return TryFind(key, out object raw) && TryConvert(raw, out value);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private bool TryFind(string key, out object value)
        {
            foreach (var entry in entries)
            {
                if (entry.Key == key)
                {
                    value = entry.Value;
                    return true;
                }
            }
            value = null;
            return false;
        }

        private static bool TryConvert<T>(object raw, out T value)
        {
            value = default;
            if (raw is T typed)
            {
                value = typed;
                return true;
            }
            var nullableOf = Nullable.GetUnderlyingType(typeof(T));
            if (raw == null)
                return !typeof(T).IsValueType || nullableOf != null;
            var target = nullableOf ?? typeof(T);
            try
            {
                object converted;
                if (target.IsEnum)
                    converted = raw is string text ? Enum.Parse(target, text, true) : Enum.ToObject(target, raw);
                else if (raw is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                    converted = Convert.ChangeType(raw, target, CultureInfo.InvariantCulture);
                else
                    return false;
                value = (T)converted;
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return false;
            }
        }
    }
}

namespace Prism.Navigation
{
    public interface INavigationParameters : Common.IParameters
    {
    }

    /// <summary>
    /// Only the empty constructor exists here; real Prism's NavigationParameters can also be built
    /// from a query string.
    /// </summary>
    public class NavigationParameters : Common.ParametersBase, INavigationParameters
    {
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface IInitializeAsync
    {
        Task InitializeAsync(INavigationParameters parameters);
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    public interface IDestructible
    {
        void Destroy();
    }
}
