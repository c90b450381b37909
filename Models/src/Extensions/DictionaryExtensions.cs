using System.Collections.Generic;

namespace Models.Extensions
{
    /// <summary>
    /// Reads a server's connection settings, falling back to a default instead of throwing.
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// A missing key or a null value gives the default.
        /// </summary>
        public static string GetString(this Dictionary<string, string> settings, string key, string defaultValue)
        {
            string value;
            return settings.TryGetValue(key, out value) && value != null ? value : defaultValue;
        }

        /// <summary>
        /// A missing key or a value that is not "true" or "false" (in any case) gives the default.
        /// </summary>
        public static bool GetBool(this Dictionary<string, string> settings, string key, bool defaultValue)
        {
            string value;
            bool result;
            return settings.TryGetValue(key, out value) && bool.TryParse(value, out result) ? result : defaultValue;
        }

        /// <summary>
        /// Adds every pair; a key already present throws, as Dictionary.Add does.
        /// </summary>
        public static void AddRange<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> items)
        {
            foreach (var item in items)
            {
                dictionary.Add(item.Key, item.Value);
            }
        }
    }
}
