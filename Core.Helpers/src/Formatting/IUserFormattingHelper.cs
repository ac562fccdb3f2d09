using Core.Db.Models;

namespace Core.Helpers.Formatting
{
    /// <summary>
    /// Formats user fields for display.
    /// </summary>
    public interface IUserFormattingHelper
    {
        string UserFieldFormatting(User user, string value, long orgId, long userId);
    }
}
