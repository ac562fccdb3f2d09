/*
 * Three entities for configurable text. CustomString holds a name and value scoped by an optional
 * language template and organization. CustomStringName keeps each name once with an optional
 * default, and CustomStringValue stores that name's value for one language template.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Toolbelt.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class CustomString
    {
        [Key]
        public long Id { get; set; }
        /// <summary>
        /// Name, LanguageTemplateId and OrganizationId are columns 1 to 3 of one unique composite
        /// index, so a name can appear once for each language and organization pair.
        /// </summary>
        [Required(ErrorMessage = "Must provide a name for the custom field header.")]
        [MaxLength(255)]
        [Index("IX_NameLanguageOrg", 1, IsUnique = true)]
        public string Name { get; set; }
        [Required(ErrorMessage = "Must provide a value for the custom field header.")]
        public string Value { get; set; }
        [Index("IX_NameLanguageOrg", 2, IsUnique = true)]
        public long? LanguageTemplateId { get; set; }
        [ForeignKey("LanguageTemplateId")]
        public LanguageTemplate? LanguageTemplate { get; set; }
        [Index("IX_NameLanguageOrg", 3, IsUnique = true)]
        public long? OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        public Organization? Organization { get; set; }
    }

    /// <summary>
    /// Name registry; its own unique index keeps each name in a single row.
    /// </summary>
    public class CustomStringName
    {
        [Key]
        public long Id { get; set; }
        [Required(ErrorMessage = "Must provide a name for the custom field header.")]
        [MaxLength(255)]
        [Index("IX_CustomStringName", IsUnique = true)]
        public string Name { get; set; }
        public string? DefaultValue { get; set; }
    }

    /// <summary>
    /// Both foreign keys here are required, whereas CustomString allows a null language and
    /// organization.
    /// </summary>
    public class CustomStringValue
    {
        [Key]
        public long Id { get; set; }
        public long CustomStringNameId { get; set; }
        [ForeignKey("CustomStringNameId")]
        public CustomStringName CustomStringName { get; set; }
        public long LanguageTemplateId { get; set; }
        [ForeignKey("LanguageTemplateId")]
        public LanguageTemplate LanguageTemplate { get; set; }
        [Required(ErrorMessage = "Must provide a value for the custom field header.")]
        public string Value { get; set; }

    }
}
