/*
 * Entity kind a workflow runs on; Items is 0, the default.
 */
namespace Core.Db.Models;

public enum WorkflowTypeEnum
{
    Items = 0,
    Cases = 1
}
