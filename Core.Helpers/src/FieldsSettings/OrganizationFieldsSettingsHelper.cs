/*
 * Each public call opens its own TrackerContext from the factory and disposes it before returning.
 * Both calls run the same hidden-mapping query, then flatten the matched fields into one set of
 * names.
 */
using Core.Db;
using Core.Db.Models;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.FieldsSettings
{
    /// <summary>
    /// Reads the fields an organization hides for an entity type: each hidden field's name and
    /// the document fields listed (comma-separated) in its RelatedFields.
    /// </summary>
    public class OrganizationFieldsSettingsHelper : IOrganizationFieldsSettingsHelper
    {
        private readonly Func<TrackerContext> dbFactory;

        public OrganizationFieldsSettingsHelper(Func<TrackerContext> dbFactory)
        {
            this.dbFactory = dbFactory;
        }

        public async Task<HashSet<string>> GetHiddenFieldsAsync(FieldEntityType fieldEntityType, long orgId)
        {
            using var db = dbFactory();
            // The list is read while the context is still open, because the query runs against
            // that context.
            return ToFieldNames(await HiddenFields(db, fieldEntityType, orgId).ToListAsync());
        }

        public IEnumerable<string> GetHiddenFields(FieldEntityType fieldEntityType, long orgId)
        {
            using var db = dbFactory();
            // The value returned as IEnumerable is the same HashSet the async call gives, so it
            // holds no duplicates.
            return ToFieldNames(HiddenFields(db, fieldEntityType, orgId).ToList());
        }

        private static IQueryable<OrganizationField> HiddenFields(TrackerContext db, FieldEntityType fieldEntityType, long orgId)
        {
            // Keeps only this organization's mappings whose record type is Hidden and whose field
            // has the given entity type. Nothing runs until the caller lists the query.
            return db.OrganizationFieldsMappings
                     .Where(m => m.OrgId == orgId && m.RecordType == FieldRecordType.Hidden && m.OrganizationField.EntityType == fieldEntityType)
                     .Select(m => m.OrganizationField);
        }

        private static HashSet<string> ToFieldNames(List<OrganizationField> fields)
        {
            var names = new HashSet<string>();
            foreach (var field in fields)
            {
                names.Add(field.Name);
                // A null RelatedFields adds nothing. For example, "a, b,,c" adds a, b and c,
                // because empty entries are dropped and spaces trimmed. The set drops names
                // repeated across fields.
                names.UnionWith((field.RelatedFields ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
            }

            return names;
        }
    }
}
