/*
 * Run outcome; InProgress is 0, the default for an unset field.
 */
namespace Core.Db.Models;

public enum AzureFunctionExecutionStatus
{
    InProgress = 0,
    Success = 1,
    Failed = 2
}
