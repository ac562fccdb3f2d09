using Core.Db.Mongo;

namespace Core.Helpers.Formatting
{
    /// <summary>
    /// Formats person fields for display under an organization's and user's preferences; the
    /// value is shown as given.
    /// </summary>
    public class PersonFormattingHelper : IPersonFormattingHelper
    {
        private long organizationId;
        private long userId;

        public void SetOrganizationAndUser(long orgId, long userId)
        {
            organizationId = orgId;
            this.userId = userId;
        }

        public Task<string> PersonFieldFormatting(PersonViewModel person, string value)
        {
            return Task.FromResult(value);
        }
    }
}
