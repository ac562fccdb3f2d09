/*
 * Office-level case-number settings: the default prefix, formatting pattern and validation message
 * for one office within one organization.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class CaseNumberOfficeConfiguration
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        
        /// <summary>
        /// Columns 1 and 2 of CaseNumberOfficeConfigurationUnqIdx make the pair OrganizationId,
        /// OfficeId unique, so an office has at most one row per organization. Unlike the
        /// organization-level configuration, Id here is a separate identity value.
        /// </summary>
        [Toolbelt.ComponentModel.DataAnnotations.Schema.Index("CaseNumberOfficeConfigurationUnqIdx", 1, IsUnique = true)]
        public long OrganizationId { get; set; }
        [Toolbelt.ComponentModel.DataAnnotations.Schema.Index("CaseNumberOfficeConfigurationUnqIdx", 2, IsUnique = true)]
        public long OfficeId { get; set; }
        
        public string DefaultCaseNumberPrefix { get; set; }
        
        public string FormattingPattern { get; set; }

        public string FormattingValidationMessage { get; set; }
        
        /// <summary>
        /// Not stored in the table.
        /// </summary>
        [NotMapped]
        public string ExamplePattern { get; set; }

        /// <summary>
        /// Both navigations are JsonIgnore, so serialized output carries only the two ids.
        /// </summary>
        [ForeignKey("OrganizationId")]
        [JsonIgnore]
        public virtual Organization Organization { get; set; }
        
        [ForeignKey("OfficeId")]
        [JsonIgnore]
        public virtual Office Office { get; set; }
    }
}
