/*
 * Plain data object with no key that carries an action name, item count, date and organization id.
 * Its only constructor takes all four values.
 */
namespace Core.Db.Models;

public class VerificationBody
{
    public string? ActionName { get; set; }
    public int ItemCount { get; set; }
    public DateTimeOffset Date { get; set; }
    public long OrganizationId { get; set; }

    public VerificationBody(string? actionName, int itemCount, DateTimeOffset date, long organizationId)
    {
        ActionName = actionName;
        ItemCount = itemCount;
        Date = date;
        OrganizationId = organizationId;
    }
}
