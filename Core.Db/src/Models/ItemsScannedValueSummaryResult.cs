/*
 * Carries scanned values with a status reason written as its enum name; ItemsScannedValues holds
 * the values alone.
 */
using System.Text.Json.Serialization;

namespace Core.Db.Models;

public class ItemsScannedValueSummaryResult
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public ResultStatus Reason { get; set; }
    public List<string> ScannedValues { get; set; }
}

public class ItemsScannedValues
{
    public List<string> ScannedValues { get; set; }
}
