/*
 * Gathers general extension helpers: counting words in a string, reading an enum value's
 * Description attribute, and dictionary lookups that fall back to a default.
 */
namespace NorroVio
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    public static class ExtensionMethods
    {
        public static int GetWordCount(this String value)
        {
            char[] delimiters = new char[] { ' ', ',', ';', '.', '!', '"', '(', ')', '?', '<', '>', '/', '&' };
            // Runs of delimiters yield empty entries, which are dropped, so "Hello, world!" gives
            // 2. Hyphens, colons, tabs and newlines are not delimiters.
            return value.Split(delimiters, StringSplitOptions.RemoveEmptyEntries).Length;
        }

        public static string GetDescription(this Enum value)
        {
            try
            {
                // With no DescriptionAttribute, attribute is null and reading Description throws,
                // so the catch returns the enum name. An undefined value has no name and gives
                // null.
                DescriptionAttribute attribute = value.GetType().GetField(Enum.GetName(value.GetType(), value))
                    .GetCustomAttributes(typeof(DescriptionAttribute), false)
                    .SingleOrDefault() as DescriptionAttribute;
                return attribute.Description;
            }
            catch (Exception)
            {
                return Enum.GetName(value.GetType(), value);
            }
        }

        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> defaultValueProvider)
        {
            TValue value;
            // The provider runs only when the key is missing, so a costly default is built only
            // when needed.
            return dictionary.TryGetValue(key, out value) ? value : defaultValueProvider();
        }
    }
}
