/*
 * Describes one field of an entity type, with its display name and optional related-field text;
 * per-organization mappings point at it and are hidden from JSON.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class OrganizationField
    {
        public long Id { get; set; }
        public FieldEntityType EntityType { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string? RelatedFields { get; set; }

        [JsonIgnore]
        public virtual ICollection<OrganizationFieldsMapping> OrganizationFieldsMappings { get; set; }
    }
}
