/*
 * Data for reassigning task Id to users or groups, with a reason and a nullable due date.
 */
namespace Core.Db.Models;

public class ReassignTaskModel
{
    public long Id { get; set; }
    public List<long>? AssignedUserIds { get; set; }
    public List<long>? UserGroupIds { get; set; }
    public string? ReassignReason { get; set; }
    public DateTimeOffset? DueDate { get; set; }
}
