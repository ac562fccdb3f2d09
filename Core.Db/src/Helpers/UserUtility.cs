/*
 * Joins the non-blank parts of a name in first, middle, last order, with a space after the first
 * and middle names.
 */
using System.Text;

namespace Core.Db.Helpers;

public class UserUtility
{
    public static string GetName(string firstName, string middleName, string lastName)
    {
        var builder = new StringBuilder();
        if (!string.IsNullOrWhiteSpace(firstName))
        {
            builder.Append(firstName);
            builder.Append(" ");
        }

        if (!string.IsNullOrWhiteSpace(middleName))
        {
            builder.Append(middleName);
            builder.Append(" ");
        }

        // Without a last name, the result keeps a trailing space: "Ann " for Ann alone. If every
        // part is blank, the result is empty.
        if (!string.IsNullOrWhiteSpace(lastName))
        {
            builder.Append(lastName);
        }

        return builder.ToString();
    }
}
