using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

/// <summary>
/// Case level permission given to one user, beside the one given to a user group.
/// </summary>
public class UserCaseLevelPermission
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long Id { get; set; }
    public long CaseLevelPermissionsEntityId { get; set; }
    [ForeignKey("CaseLevelPermissionsEntityId")]
    public CaseLevelPermissionsEntity CaseLevelPermissionsEntity { get; set; }
    public long UserId { get; set; }
    [ForeignKey("UserId")]
    public User User { get; set; }
    public long PermissionGroupId { get; set; }
    [ForeignKey("PermissionGroupId")]
    public Group PermissionGroup { get; set; }
}
