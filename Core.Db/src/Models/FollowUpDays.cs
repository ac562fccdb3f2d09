/*
 * Links an organization to an offense type with a count of days until review; the organization is
 * left out of JSON, while the offense type is serialized.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization; 

namespace Core.Db.Models;

public class FollowUpDays
{
    public long OrganizationId { get; set; }
    public long OffenseTypeId { get; set; }
    public int DaysUntilReview { get; set; }
    [ForeignKey("OrganizationId")]
    [JsonIgnore]
    public virtual Organization Organization { get; set; }

    [ForeignKey("OffenseTypeId")]
    public virtual OffenseType OffenseType { get; set; }
}
