/*
 * Stores a settings string for each user and organization pair. The unique index over UserId then
 * OrganizationId allows only one row per pair, so saving a second row for the same pair fails at
 * the database.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Toolbelt.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class Dashboard
    {
        [Key]
        public long Id { get; set; }
        public string Settings { get; set; }
        [Index("IX_DashboardUserOrg", 1, IsUnique = true)]
        public long UserId { get; set; }
        [Index("IX_DashboardUserOrg", 2, IsUnique = true)]
        public long OrganizationId { get; set; }
        [ForeignKey("UserId")]
        public User User { get; set; }
        [ForeignKey("OrganizationId")]
        public Organization Organizations { get; set; }
    }
}
