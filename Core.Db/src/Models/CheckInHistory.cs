/*
 * History snapshot of a check-in. It holds the CheckInBase fields and adds its own identity
 * HistoryId, a database-computed TimeStamp and the HistoryUser the entry is recorded against.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class CheckInHistory : CheckInBase, IHistory
    {
        /// <summary>
        /// HistoryId is generated, while the inherited Id keeps DatabaseGeneratedOption.None and
        /// stores the id it is given.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long HistoryId { get; set; }

        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime TimeStamp { get; set; }

        public long HistoryUserId { get; set; }

        [ForeignKey("HistoryUserId")]
        public User HistoryUser { get; set; }
    }
}
