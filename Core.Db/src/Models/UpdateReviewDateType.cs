/*
 * Which review dates to update: none, past due, upcoming, or all.
 */
namespace Core.Db.Models;

public enum UpdateReviewDateType
{
    NoDate = 1,
    PastDue = 2,
    Upcoming = 3,
    All = 4
}
