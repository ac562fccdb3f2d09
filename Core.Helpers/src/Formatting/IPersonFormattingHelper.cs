using Core.Db.Mongo;

namespace Core.Helpers.Formatting
{
    /// <summary>
    /// Formats person fields for display under an organization's and user's preferences.
    /// </summary>
    public interface IPersonFormattingHelper
    {
        void SetOrganizationAndUser(long orgId, long userId);
        Task<string> PersonFieldFormatting(PersonViewModel person, string value);
    }
}
