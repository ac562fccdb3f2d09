/*
 * Extends GroupBase into a group entity with collections of members, task groups, locations and
 * permission rows, and into a history record bound to a UserHistory entry.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

/// <summary>
/// Group which contains users
/// </summary>
public class Group: GroupBase
{
    public ICollection<GroupUser> Users { get; set; }
    public ICollection<TskGroup> TaskGroups { get; set; }

    /// <summary>
    /// Only this collection starts as an empty list, so a new group can take office permissions
    /// without a null check.
    /// </summary>
    public ICollection<UserOfficePermission> UserOfficePermissions { get; set; } = new List<UserOfficePermission>();

    public ICollection<GroupLocation> Locations { get; set; }

    public ICollection<GroupCaseLevelPermission> GroupCaseLevelPermissions { get; set; }
        
    /// <summary>
    /// Second collection of the same type, matching the second Group key that
    /// GroupCaseLevelPermission holds.
    /// </summary>
    public ICollection<GroupCaseLevelPermission> GroupCaseLevelPermissions2 { get; set; }

    public ICollection<UserCaseLevelPermission> UserCaseLevelPermissions { get; set; }
        
    public ICollection<UserGroupCaseLevelPermission> UserGroupCaseLevelPermissions { get; set; }


    /// <summary>
    /// New way to retrieve group organization
    /// by using the group permissions table
    /// </summary>
    public ICollection<ACLOrganizations> GroupPermissions { get; set; }
}


public class UserGroupHistory : GroupBase
{
    public long HistoryId { get; set; }
    [ForeignKey("HistoryId")] public UserHistory UserHistory { get; set; }
}
