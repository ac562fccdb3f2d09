/*
 * Tag change a workflow performs: Attach is 1, Detach is 2.
 */
namespace Core.Db.Models;

public enum WorkflowTagAction
{
    Attach = 1,
    Detach = 2
}
