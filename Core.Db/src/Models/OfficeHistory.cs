/*
 * Change-history row for an office: it carries every OfficeBase field and adds its own identity
 * key, a database-computed timestamp and the user recorded with the change.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System;

namespace Core.Db.Models
{
    public class OfficeHistory: OfficeBase
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long HistoryId { get; set; }
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime TimeStamp { get; set; }
        public long HistoryUserId { get; set; }
        [ForeignKey("HistoryUserId")]
        public User? HistoryUser { get; set; }
    }
}
