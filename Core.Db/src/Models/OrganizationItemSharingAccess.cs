/*
 * One item-sharing relation from a source organization to a destination organization, with a
 * status and an audit of who created and last updated it, and when. The update user and date are
 * nullable, so a row that was never updated leaves them empty, while the creator and creation date
 * always hold values.
 */
using Core.Db.Models.Enums;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class OrganizationItemSharingAccess
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        public long SourceOrganizationId { get; set; }
        /// <summary>
        /// Explicit ForeignKey names are needed because the row has two Organization and two User
        /// references, which convention alone could not pair with their keys.
        /// </summary>
        [ForeignKey("SourceOrganizationId")]
        public Organization? SourceOrganization { get; set; }
        public long DestinationOrganizationId { get; set; }
        [ForeignKey("DestinationOrganizationId")]
        public Organization? DestinationOrganization { get; set; }
        public OrganizationItemSharingStatus Status { get; set; }
        public DateTimeOffset DateCreated { get; set; }
        public DateTimeOffset? DateUpdated { get; set; }
        public long UserIdCreated { get; set; }
        [ForeignKey("UserIdCreated")]
        public User? UserCreated { get; set; }
        public long? UserIdUpdated { get; set; }
        [ForeignKey("UserIdUpdated")]
        public User? UserUpdated { get; set; }
    }
}
