/*
 * Makes sample text that matches a regex by passing the pattern to Fare's Xeger. With multiple set
 * it generates two samples separately, quotes each and joins them with "or".
 */
using System.Text.RegularExpressions;

namespace Core.Helpers.Extensions
{
    public static class RegexExtensions
    {
        public static string GetExamplePattern(this Regex value, bool multiple = false)
        {
            var xeger = new Fare.Xeger(value.ToString());
            return xeger != null
                ? multiple ? $"'{xeger.Generate()}' or '{xeger.Generate()}'" : xeger.Generate()
                : "";
        }
    }
}
