/*
 * Lookup outcome; InvalidBarcode is 0, so an unset value reads as InvalidBarcode.
 */
namespace Core.Db.Models;

public enum ResultStatus
{
    InvalidBarcode = 0,
    ItemsNotFound = 1,
    ItemsError = 2,
    Success = 3
}
