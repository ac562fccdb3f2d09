/*
 * How a subset is chosen: all, by percentage, or by quantity.
 */
namespace Core.Db.Models;

public enum SubsetTypeEnum
{
    All = 0,
    Percentage = 1,
    Quantity = 2
}
