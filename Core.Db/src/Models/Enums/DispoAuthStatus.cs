/*
 * Disposition review states numbered 1 to 10, each tagged with a display label that
 * DispoAuthExt.ToDescription reads. Changing a label changes only the text ToDescription returns,
 * not the member's number.
 */
using System.ComponentModel;

namespace Core.Db.Models.Enums;

public enum DispoAuthStatus
{
    [Description("Unreviewed")]
    Unreviewed = 1,

    [Description("Disposed")]
    Disposed = 2,

    [Description("Under Review")]
    UnderReview = 3,

    [Description("Hold")]
    Hold = 4,

    [Description("Indefinite Retention")]
    IndefiniteRetention = 5,

    [Description("Follow Up Review")]
    FollowUpReview = 6,

    [Description("Approved for Disposition")]
    ApprovedForDisposition = 7,

    [Description("Pending Approval")]
    PendingApproval = 8,

    [Description("Pending Dispositions")]
    PendingDispositions = 9,

    [Description("Not Approved for Disposition")]
    NotApprovedForDisposition = 10
}
