/*
 * Flags an item error together with the office and organization names.
 */
using System.Text.Json.Serialization;

namespace Core.Db.Models;

public class ItemErrorResult
{
    public bool ItemError { get; set; }
    public string OfficeName { get; set; }
    public string OrgName { get; set; }
}
