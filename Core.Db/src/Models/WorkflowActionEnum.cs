/*
 * Workflow trigger actions, created, updated or a transaction, numbered from 0.
 */
namespace Core.Db.Models;

public enum WorkflowActionEnum
{
    Created = 0,
    Updated = 1,
    Transaction = 2
}
