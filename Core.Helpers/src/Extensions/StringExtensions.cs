using System;
using System.Linq;

namespace Core.Helpers.Extensions
{
    public static class StringExtensions
    { 
        public static string FirstCharToUpper(this string input)
        {
            // Uppercases only the first character with the current culture and leaves the rest
            // unchanged, e.g. "abc" gives "Abc". Null and empty input throw.
            return input switch
            {
                null => throw new ArgumentNullException(nameof(input)),
                "" => throw new ArgumentException($"{nameof(input)} cannot be empty", nameof(input)),
                _ => input.First().ToString().ToUpper() + input[1..]
            };
        }

        /// <summary>
        /// Splits a custom field sort key written "{formId}.{field name}" into the form id and the
        /// field name; the name may itself contain dots.
        /// </summary>
        public static (long, string) GetCustomFieldParams(this string customField)
        {
            var separator = customField.IndexOf('.');
            return (Convert.ToInt64(customField.Substring(0, separator)), customField.Substring(separator + 1));
        }
    }
}
