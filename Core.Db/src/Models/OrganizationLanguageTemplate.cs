/*
 * Assigns a language template to an organization, with flags marking the assignment active and
 * marking it as the organization's default; the model declares no uniqueness on either.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class OrganizationLanguageTemplate
    {

        [Key]
        public long Id { get; set; }
        public long OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }
        public long LanguageTemplateId { get; set; }
        [ForeignKey("LanguageTemplateId")]
        public LanguageTemplate LanguageTemplate { get; set; }
        public bool IsDefault { get; set; }
        public bool IsActive { get; set; }
    }
}
