/*
 * Links a person to an item by id. It also carries an item view model that is never stored in the
 * database.
 */
using Core.Db.Helpers;
using Core.Db.Mongo;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class PersonItem
    {
        [Key]
        [Column(Order = 0)]
        public long Id { get; set; }

        [Column(Order = 1)]
        public long PersonId { get; set; }

        [Column(Order = 2)]
        public long ItemId { get; set; }
        
        /// <summary>
        /// NotMapped, so this is never read from or written to the database; it stays null unless
        /// set in memory.
        /// </summary>
        [NotMapped]
        public ItemViewModel Item { get; set; } 
    }
}
