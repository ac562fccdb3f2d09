using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

/// <summary>
/// Case level permission given to one user through a permission group.
/// </summary>
public class UserCaseLevelPermission
{
    public long Id { get; set; }
    public long UserId { get; set; }
    public long CaseLevelPermissionsEntityId { get; set; }
    [ForeignKey("CaseLevelPermissionsEntityId")]
    public CaseLevelPermissionsEntity CaseLevelPermissionsEntity { get; set; }
    public long PermissionGroupId { get; set; }
    [ForeignKey("PermissionGroupId")]
    public Group PermissionGroup { get; set; }
}
