/*
 * Comparison operators for matching rules; Contains has and, or, and negated forms.
 */
namespace Core.Db.Models;

public enum MatchingOperationEnum
{
    LessThan = 0,
    LessThanEqual = 1,
    GreaterThan = 2,
    GreaterThanEqual = 3,
    Equals = 4,
    NotEqual = 5,
    ContainsAnd = 6,
    ContainsOr = 7,
    NotContains = 8
}
