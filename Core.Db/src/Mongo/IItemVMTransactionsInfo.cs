/*
 * Item transaction snapshot: status id, checkout and disposal details, and a witness name. All
 * dates are nullable; the expected return date alone is a DateTimeOffset.
 */
using System;

namespace Core.Db.Mongo;

public interface IItemVMTransactionsInfo
{
    long Id { get; set; }
    long StatusId { get; set; }
    string CheckoutReason { get; set; }
    DateTime? CheckoutDate { get; set; }
    DateTimeOffset? CheckoutExpectedReturnDate { get; set; }
    string CheckoutTo { get; set; }
    string CheckoutNotes { get; set; }
    string DisposalMethod { get; set; }
    DateTime? DisposalDate { get; set; }
    DateTime? DisposalActualDisposedDate { get; set; }
    string DisposedBy { get; set; }
    string DisposalUser { get; set; }
    string DisposalNotes { get; set; }

    string Witness { get; set; }
}
