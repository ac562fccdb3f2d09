using Core.Db.Mongo;

namespace Core.Helpers.Formatting
{
    /// <summary>
    /// Formats person fields for display under an organization's and user's preferences; the
    /// value is shown as given.
    /// </summary>
    public class PersonFormattingHelper : IPersonFormattingHelper
    {
        public void SetOrganizationAndUser(long orgId, long userId)
        {
        }

        public Task<string> PersonFieldFormatting(PersonViewModel person, string value)
        {
            return Task.FromResult(value);
        }
    }
}
