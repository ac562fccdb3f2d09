/*
 * Carries a task with its assignees, user groups, notes, status and due date, the template's type
 * and subtype names, and the entities attached to it as TaskEntityModel entries of id and
 * attachment type.
 */
using Core.Db.Models;

namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// A task with its template type names and attached entities.
/// </summary>
public class EntityTaskViewModel
{
    public long Id { get; set; }
    public string TaskNumber { get; set; }
    public long? UserId { get; set; }
    public long? UserGroupId { get; set; }
    public string Title { get; set; }
    public string Message { get; set; }
    public DateTimeOffset DateCreated { get; set; }
    public DateTimeOffset? DateUpdated { get; set; }
    public TskSource? SourceId { get; set; }
    public TskStatus StatusId { get; set; }
    public List<TypeaheadResult<long>> AssignedUsers { get; set; }
    public List<TypeaheadResult<long>> UserGroups { get; set; }
    public List<NoteTask> Notes { get; set; }
    public long OfficeId { get; set; }
    public bool IsForbidden { get; set; }
    public List<TaskEntityModel> Entities { get; set; }
    public bool IsOwner { get; set; }
    public DateTimeOffset? DueDate { get; set; }
    public long TaskTemplateId { get; set; }
    public string TaskType { get; set; }
    public long TaskTypeId { get; set; }
    /// <summary>
    /// The subtype id and name are nullable, unlike TaskTypeId and TaskTemplateId, so a task can
    /// have a type but no subtype.
    /// </summary>
    public long? TaskSubTypeId { get; set; }
    public string TaskSubType { get; set; }
}

/// <summary>
/// An entity attached to a task.
/// </summary>
public class TaskEntityModel
{
    /// <summary>
    /// The kind of record this id refers to is given by EntityType, so the two are read together.
    /// </summary>
    public long EntityId { get; set; }
    public TaskAttachmentType EntityType { get; set; }
}
