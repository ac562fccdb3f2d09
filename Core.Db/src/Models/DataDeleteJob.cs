/*
 * Record of one data delete job: who started it, for which organization and optional office, the
 * delete type, case number and status, and a log text with start and completion times. Navigation
 * properties are excluded from JSON, so only the ids serialize.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class DataDeleteJob
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long UserId { get; set; }

        [ForeignKey("UserId")]
        [JsonIgnore]
        public User User { get; set; }

        public long OrganizationId { get; set; }

        [JsonIgnore]
        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }

        public long? OfficeId { get; set; }

        [JsonIgnore]
        [ForeignKey("OfficeId")]
        public Office Office { get; set; }

        public DateTimeOffset StartDateTime { get; set; }

        /// <summary>
        /// Stays null until a completion time is set.
        /// </summary>
        public DateTimeOffset? CompleteDateTime { get; set; }

        public DeleteType DeleteType { get; set; }

        public string CaseNumber { get; set; }

        public DeleteStatus DeleteStatus { get; set; }
        
        public string Log { get; set; }
    }
}
