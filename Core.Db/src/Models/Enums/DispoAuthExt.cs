/*
 * Turns a DispoAuthStatus into its Description attribute text by looking up the enum field through
 * reflection; a member without the attribute yields an empty string.
 */
using System.ComponentModel;

namespace Core.Db.Models.Enums
{
    public static class DispoAuthExt
    {
        public static string ToDescription(this DispoAuthStatus status)
        {
            var fi = status.GetType().GetField(status.ToString());
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(
                typeof(DescriptionAttribute),
                false);

            // Example: IndefiniteRetention finds its attribute and returns "Indefinite Retention".
            return attributes.Length > 0 ? attributes[0].Description : string.Empty;
        }
    }
}
