/*
 * Links a case-level permissions entity to two groups, an initial permission group and a
 * permission group, each referencing Group through its own foreign key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

/// <summary>
/// Group Case Level Permissions
/// </summary>
public class GroupCaseLevelPermission
{
    /// <summary>
    /// Identity column: the database assigns Id on insert, so it stays zero on new rows until they
    /// are saved.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long Id { get; set; }

    public long CaseLevelPermissionsEntityId { get; set; }

    [ForeignKey("CaseLevelPermissionsEntityId")]
    public CaseLevelPermissionsEntity CaseLevelPermissionsEntity { get; set; }

    public long InitialPermissionGroupId { get; set; }

    [ForeignKey("InitialPermissionGroupId")]
    public Group InitialPermissionGroup { get; set; }
    public long PermissionGroupId { get; set; }

    [ForeignKey("PermissionGroupId")]
    public Group PermissionGroup { get; set; }
}
