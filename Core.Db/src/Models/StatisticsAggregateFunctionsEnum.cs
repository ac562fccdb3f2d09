/*
 * Aggregate functions for statistics; Count is 0, the default.
 */
namespace Core.Db.Models;

public enum StatisticsAggregateFunctionsEnum
{
    Count = 0,
    Sum = 1,
    Average = 2,
    Min = 3,
    Max = 4
}
