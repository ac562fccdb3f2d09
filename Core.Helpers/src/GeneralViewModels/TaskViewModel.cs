/*
 * Carries the same task fields as EntityTaskViewModel, without the template, type and attached
 * entities, and adds the task's root media folder and media count for list rows.
 */
using Core.Db.Models;

namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// A task as shown in task lists, with its media folder and media count.
/// </summary>
public class TaskViewModel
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
    public bool IsOwner { get; set; }
    public DateTimeOffset? DueDate { get; set; }
    /// <summary>
    /// Nullable, so a task can lack a root folder. MediaAmount is an int here, while
    /// MediaFoldersTreeView keeps its count as a long.
    /// </summary>
    public long? RootMediaFolderId { get; set; }
    public int MediaAmount { get; set; }
}
