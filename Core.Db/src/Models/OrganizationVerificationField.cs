/*
 * Links a verification field to an organization with an Active switch; each side is a foreign-key
 * id with a navigation that resolves it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class OrganizationVerificationField
    {
        public long Id { get; set; }
        [Required]
        public long VerificationFieldId { get; set; }
        [ForeignKey("VerificationFieldId")]
        public VerificationField VerificationField { get; set; }
        [Required]
        public long OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }
        public bool Active { get; set; }
    }
}
