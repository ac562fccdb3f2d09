/*
 * Where a task came from: a user, the importer, scheduled jobs, escalations, workflow, or the
 * system.
 */
namespace Core.Db.Models;

public enum TskSource
{
    User = 1,
    Importer = 2,
    ProcessItemsPastDueScheduledJob = 3,
    TasksOfCaseReviewDatesScheduledJob = 4,
    TaskEscalations = 5,
    Workflow = 6,
    TaskCreation = 7,
    System = 8
}
