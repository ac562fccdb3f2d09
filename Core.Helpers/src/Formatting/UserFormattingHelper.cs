using Core.Db.Models;

namespace Core.Helpers.Formatting
{
    /// <summary>
    /// Formats user fields for display; the value is shown as given.
    /// </summary>
    public class UserFormattingHelper : IUserFormattingHelper
    {
        public string UserFieldFormatting(User user, string value, long orgId, long userId)
        {
            return value;
        }
    }
}
