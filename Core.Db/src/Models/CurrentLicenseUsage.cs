/*
 * Entity row for one user's current license usage. It records whether the user is an admin, when
 * they were last active, an optional bearer token, the two CAL flags, and the organization and
 * office the usage is counted against.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Toolbelt.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class CurrentLicenseUsage
    {
        [Key]
        public long Id { get; set; }
        /// <summary>
        /// The unique index allows at most one usage row per UserId, so a second row for the same
        /// user fails at the database.
        /// </summary>
        [Index("Licensing_UserID", IsUnique = true)]
        public long UserId { get; set; }
        [ForeignKey("UserId")]
        public User? User { get; set; }
        public bool IsAdmin { get; set; }
        [Required]
        public DateTimeOffset LastActivity { get; set; }
        /// <summary>
        /// Capped at 1400 characters by the column length.
        /// </summary>
        [MaxLength(1400)]
        public string? BearerToken { get; set; }
        public bool IsOrgCal { get; set; }
        public bool IsOfficeCal { get; set; }
        public long OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        public Organization? Organization { get; set; }
        public long OfficeId { get; set; }
        [ForeignKey("OfficeId")]
        public Office? Office { get; set; }
    }
}
