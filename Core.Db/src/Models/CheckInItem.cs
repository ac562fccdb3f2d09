/*
 * Transaction item row tied to one check-in through CheckInId.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class CheckInItem : TransactionItem
    {
        public long CheckInId { get; set; }

        [ForeignKey("CheckInId")]
        public CheckIn CheckIn { get; set; }
    }
}
