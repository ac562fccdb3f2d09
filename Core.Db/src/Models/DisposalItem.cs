/*
 * Transaction item row tied to one Disposal through DisposalId, with a non-unique index on ItemId.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace Core.Db.Models
{
    [Index(nameof(ItemId))]
    public class DisposalItem : TransactionItem
    {
        public long DisposalId { get; set; }
        [ForeignKey("DisposalId")]
        public Disposal Disposal { get; set; }
    }
}
