/*
 * Per-organization activation and display order of a form; the two-column unique index on
 * OrganizationId then FormId lets each form appear at most once per organization.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Toolbelt.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class OrganizationForm
    {
        [Key]
        public long Id { get; set; }

        public bool IsActive { get; set; }
        public int Order { get; set; }

        [Index("IX_OrganizationForm", 1, IsUnique = true)]
        public long OrganizationId { get; set; }
        [Index("IX_OrganizationForm", 2, IsUnique = true)]
        public long FormId { get; set; }

        [ForeignKey("FormId")]
        public Form Form { get; set; }
    }
}
