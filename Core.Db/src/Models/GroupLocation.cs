/*
 * Join row pairing a group with a location by their ids; both navigation properties are left out
 * of JSON.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models;

public class GroupLocation
{
    public long Group_Id { get; set; }

    [ForeignKey("Group_Id")]
    [JsonIgnore]
    public Group Group { get; set; }

    public long Location_Id { get; set; }

    [ForeignKey("Location_Id")]
    [JsonIgnore]
    public Location Location { get; set; }
}
