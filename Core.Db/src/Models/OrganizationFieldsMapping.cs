using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using Toolbelt.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    /// <summary>
    /// Column order in IX_FieldOrg is OrgId, OrgFieldId, RecordType. Each organization can map one
    /// field to a given record type only once, and the order lets queries filter by OrgId alone
    /// through the index.
    /// </summary>
    public class OrganizationFieldsMapping
    {
        public long Id { get; set; }

        /// <summary>
        /// Represents the parent entity of the field
        /// </summary>
        [Index("IX_FieldOrg", 3, IsUnique = true)]
        public FieldRecordType RecordType { get; set; }

        /// <summary>
        /// Represents the organization ID to which the field belongs
        /// </summary>
        [Index("IX_FieldOrg", 1, IsUnique = true)]
        public long OrgId { get; set; }

        /// <summary>
        /// Represents the field identifier
        /// </summary>
        [Index("IX_FieldOrg", 2, IsUnique = true)]
        public long OrgFieldId { get; set; }
        [JsonIgnore]
        [ForeignKey("OrgId")]
        public Organization Organization { get; set; }

        [JsonIgnore]
        [ForeignKey("OrgFieldId")]
        public OrganizationField OrganizationField { get; set; }
    }

    /// <summary>
    /// Flattened view combining a mapping's record type with its field's columns. It is not an
    /// entity.
    /// </summary>
    public class FieldRulesSettingsViewModel
    {
        public FieldRecordType RecordType { get; set; }
        public FieldEntityType EntityType { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string RelatedFields { get; set; }
    }
}
