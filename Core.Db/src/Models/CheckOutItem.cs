/*
 * Transaction item row tied to one check-out, with an EF Core index on the inherited ItemId for
 * lookups by item.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace Core.Db.Models
{
    [Index(nameof(ItemId))]
    public class CheckOutItem : TransactionItem
    {
        public long CheckOutId { get; set; }

        [ForeignKey("CheckOutId")]
        public CheckOut CheckOut { get; set; }
    }
}
