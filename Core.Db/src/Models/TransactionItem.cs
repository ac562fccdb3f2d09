/*
 * An abstract base for rows that link a transaction to one item, holding the item id and its
 * navigation.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{

    public abstract class TransactionItem
    {
        public long ItemId { get; set; }
        [ForeignKey("ItemId")]
        public ItemId ItemIdModel { get; set; }
    }
}
