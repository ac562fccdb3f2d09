/*
 * Entity recording one activity against a MediaEmailCollection: when it happened, its
 * ActivityType, the IP address, and whether and when verification took place.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class MediaEmailCollectionCoC
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long MediaEmailCollectionId { get; set; }

        [ForeignKey("MediaEmailCollectionId")]
        public MediaEmailCollection MediaEmailCollection { get; set; }

        public DateTimeOffset ActivityDate { get; set; }

        public ActivityType ActivityType { get; set; }

        public string IpAddress { get; set; }

        public bool IsVerified { get; set; }

        /// <summary>
        /// Nullable, so a row can be stored with no verification time set.
        /// </summary>
        public DateTimeOffset? VerificationDate { get; set; }
    }
}
