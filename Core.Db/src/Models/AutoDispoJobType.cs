/*
 * Kinds of job, numbered from 1; a zero value matches none.
 */
namespace Core.Db.Models;

public enum AutoDispoJobType
{
    CloseCases = 1,
    CountCases = 2,
    MassUpdateReviewDates = 3
}
