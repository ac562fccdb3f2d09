/*
 * Input shape for editing an existing task: Id picks the task, and the remaining members carry its
 * title, message, assignees, review date and notes, attachments, form data and due date. Every
 * reference member is nullable.
 */
namespace Core.Db.Models;
public class EditedTaskBasicInfo
{
    public long Id { get; set; }
    public string? Title { get; set; }
    public string? Message { get; set; }
    public long CreatorId { get; set; }
    public long TaskTemplateId { get; set; }
    public List<long>? AssignedUserIds { get; set; }
    public List<long>? AssignedGroupIds { get; set; }
    public List<long>? UserGroupIds { get; set; }
    public DateTime? ReviewDate { get; set; }
    public string? ReviewDateNotes { get; set; }
    public ICollection<TaskAttachment>? TaskAttachments { get; set; }
    public ICollection<FormDatumTask>? FormData { get; set; }
    public DateTimeOffset? DueDate { get; set; }
}
