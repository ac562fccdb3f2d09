/*
 * Join row linking a media category to an organization; the category is serialized while the
 * organization is left out of JSON.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models;

public class MediaCategoryOrganization
{
    public long MediaCategory_Id { get; set; }
    public long Organization_Id { get; set; }

    [ForeignKey("MediaCategory_Id")]
    public MediaCategory MediaCategory { get; set; }

    [ForeignKey("Organization_Id")]
    [JsonIgnore]
    public Organization Organization { get; set; }
}
