/*
 * Job lifecycle states; New is 0, so a default value reads as New.
 */
namespace Core.Db.Models;

public enum AutoDispoJobStatuses
{
    New = 0,
    InProgress = 1,
    Completed = 2,
    Failed = 3
}
