/*
 * History record contract: a generated id and timestamp, plus the required user id and User
 * navigation; a separate type from Core.Db.Helpers.IHistory.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public interface IHistory
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        long HistoryId { get; set; }

        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        DateTime TimeStamp { get; set; }

        [Required]
        long HistoryUserId { get; set; }
        User HistoryUser { get; set; }
    }
}
