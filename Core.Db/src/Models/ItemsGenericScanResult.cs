/*
 * Returns a scan's count, whether a limit was exceeded, the item list and any error details.
 */
using System.Text.Json.Serialization;
using Core.Db.Mongo;

namespace Core.Db.Models;

public class ItemsGenericScanResult
{
    public long Count { get; set; }
    public bool LimitExceeded { get; set; }
    public List<ItemViewModelList> Items { get; set; }
    public ItemErrorResult ItemErrorResult { get; set; }
}
