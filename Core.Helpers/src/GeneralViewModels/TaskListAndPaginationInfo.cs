namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// Paging values for a task list page.
/// </summary>
public class TaskPaginationInfo
{
    public int PageNumber { get; set; }
    public int PageSize { get; set; }
    public int TotalCount { get; set; }
    public int TotalPages { get; set; }
}

/// <summary>
/// A page of tasks with its paging values.
/// </summary>
public class TaskListAndPaginationInfo
{
    public TaskListAndPaginationInfo(TaskPaginationInfo paginationInfo, List<TaskViewModel> tasks)
    {
        PaginationInfo = paginationInfo;
        Tasks = tasks;
    }

    public TaskPaginationInfo PaginationInfo { get; }
    public List<TaskViewModel> Tasks { get; }
}
