/*
 * Defines the history row of a user. It holds its own identity key, a timestamp set by the
 * database, a required link to a User, and a flat copy of the user's columns. The copied fields
 * carry no navigation property, so a history row keeps the values it was written with after the
 * user row changes.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    /// <summary>
    /// Snapshot of a user's fields, written by TrackerContext.SaveChanges(userId) through
    /// User.CreateHistoryEntity.
    /// </summary>
    public class UserHistory : IHistory
    {
        /// <summary>
        /// HistoryId, not the copied UserId, is the key, so one user can have many history rows.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long HistoryId { get; set; }
        /// <summary>
        /// Computed means the database sets TimeStamp and EF Core reads it back after insert, so a
        /// value set in code is not saved.
        /// </summary>
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// A required foreign key to a User, kept apart from the copied UserId below, so the two
        /// ids may name different users.
        /// </summary>
        [Required]
        public long HistoryUserId { get; set; }
        [ForeignKey("HistoryUserId")]
        public User HistoryUser { get; set; }

        public long UserId { get; set; }
        public long OrganizationId { get; set; }
        public long OfficeId { get; set; }
        public Guid Guid { get; set; }
        public string MobilePhone { get; set; }
        public string OtherPhone { get; set; }
        public bool IsAdmin { get; set; }
        public bool HasReservedLicense { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public long PersonId { get; set; }
        public long? PhotoId { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset? LastLoginDate { get; set; }
        public int LoginCount { get; set; }
        public bool Active { get; set; }
        public string Note { get; set; }
        public bool ShowNewUserPopup { get; set; }
        public string DateFormat { get; set; }
        public string DateTimeFormat { get; set; }
        public bool UseDateFormatOnly { get; set; }
        public string JwtToken { get; set; }
        public int AccessFailedCount { get; set; }
        public string Email { get; set; }
        public bool EmailConfirmed { get; set; }
        public bool LockoutEnabled { get; set; }
        /// <summary>
        /// LockoutEndDateUtc is a DateTime while the other dates here are DateTimeOffset; this type
        /// does not fix its Kind.
        /// </summary>
        public DateTime? LockoutEndDateUtc { get; set; }
        public string PasswordHash { get; set; }
        public string PhoneNumber { get; set; }
        public bool PhoneNumberConfirmed { get; set; }
        public string SecurityStamp { get; set; }
        public bool TwoFactorEnabled { get; set; }
        public string UserName { get; set; }
        public DateTimeOffset CreateDateTime { get; set; }
        public DateTimeOffset? UpdatedDateTime { get; set; }
    }
}
