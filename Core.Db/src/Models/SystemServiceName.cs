/*
 * Names of system services, numbered 1 to 13, from Exporter through TransactionByQuery.
 */
namespace Core.Db.Models;

public enum SystemServiceName
{
    Exporter = 1,
    Importer = 2,
    Reporter = 3,
    Workflow = 4,
    AutoDispo = 5,
    ObjectToEs = 6,
    OrgDataDelete = 7,
    ScheduledJobs = 8,
    PersonMerge = 9,
    ChangePrimaryCase = 10,
    ItemMassUpdate = 11,
    Verifications = 12,
    TransactionByQuery = 13
}
