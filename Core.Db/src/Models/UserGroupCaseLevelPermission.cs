/*
 * Grants a permission group to a user group for one case-level permissions entity, using an
 * identity key and three foreign keys with navigations.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class UserGroupCaseLevelPermission
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long Id { get; set; }

    public long CaseLevelPermissionsEntityId { get; set; }

    [ForeignKey("CaseLevelPermissionsEntityId")]
    public CaseLevelPermissionsEntity CaseLevelPermissionsEntity { get; set; }

    public long UserGroupId { get; set; }

    [ForeignKey("UserGroupId")]
    public UserGroup UserGroup { get; set; }

    /// <summary>
    /// This key points at Group, not UserGroup, so each row relates two different kinds of group.
    /// </summary>
    public long PermissionGroupId { get; set; }

    [ForeignKey("PermissionGroupId")]
    public Group PermissionGroup { get; set; }
}
