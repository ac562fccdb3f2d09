/*
 * Join row that assigns a user title to an organization. Only the Organization navigation is
 * JsonIgnore, so serialized rows include the title but not the organization.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class UserTitleOrganization
{
    public long UserTitle_Id { get; set; }

    public long Organization_Id { get; set; }
    
    [ForeignKey("UserTitle_Id")]
    public UserTitle? UserTitle { get; set; }

    [ForeignKey("Organization_Id")]
    [JsonIgnore]
    public Organization ?Organization { get; set; }
}
