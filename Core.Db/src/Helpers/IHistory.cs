/*
 * History row contract: a database-generated id and timestamp, plus the required acting user's id
 * and User navigation. Core.Db.Models declares a separate IHistory with the same members.
 */
using Core.Db.Models;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Helpers
{
    public interface IHistory
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long HistoryId { get; set; }

        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime TimeStamp { get; set; }

        [Required]
        public long HistoryUserId { get; set; }
        public User HistoryUser { get; set; }
    }
}
