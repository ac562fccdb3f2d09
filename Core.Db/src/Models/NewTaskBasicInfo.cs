/*
 * Input shape for creating a task. Unlike the edit shape, it carries a task type id and a note,
 * and has no review date or form data.
 */
namespace Core.Db.Models;
public class NewTaskBasicInfo
{
    public long Id { get; set; }
    public string? Title { get; set; }
    public string? Message { get; set; }
    public long CreatorId { get; set; }
    public long TaskTemplateId { get; set; }
    public long TaskTypeId { get; set; }
    public List<long>? AssignedUserIds { get; set; }
    public List<long>? AssignedGroupIds { get; set; }
    public List<long>? UserGroupIds { get; set; }
    public DateTimeOffset? DueDate { get; set; }
    public ICollection<TaskAttachment>? TaskAttachments { get; set; }
    public string? Note { get; set; }
}
