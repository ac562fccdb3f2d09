/*
 * Entity that groups media emails for one email address under a Guid and an expiry time, and holds
 * a verification code with the time it was generated; the rows in MediaEmails and
 * MediaEmailCollectionCoCs point back to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class MediaEmailCollection
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long UserId { get; set; }

        public long OrganizationId { get; set; }

        /// <summary>
        /// User is loaded through UserId; OrganizationId has no navigation property here.
        /// </summary>
        [ForeignKey("UserId")]
        public User User { get; set; }

        public Guid Guid { get; set; }

        public DateTimeOffset Expires { get; set; }

        public string Email { get; set; }

        public string VerificationCode { get; set; }

        public DateTimeOffset CodeGeneratedOn { get; set; }

        public ICollection<MediaEmail> MediaEmails { get; set; }

        public ICollection<MediaEmailCollectionCoC> MediaEmailCollectionCoCs { get; set; }
    }
}
