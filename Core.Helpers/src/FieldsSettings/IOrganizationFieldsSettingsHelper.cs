using Core.Db.Models;

namespace Core.Helpers.FieldsSettings
{
    /// <summary>
    /// Reads the fields an organization hides for an entity type.
    /// </summary>
    public interface IOrganizationFieldsSettingsHelper
    {
        Task<HashSet<string>> GetHiddenFieldsAsync(FieldEntityType fieldEntityType, long orgId);
        IEnumerable<string> GetHiddenFields(FieldEntityType fieldEntityType, long orgId);
    }
}
