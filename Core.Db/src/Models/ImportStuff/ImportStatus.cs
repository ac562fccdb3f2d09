/*
 * Import job states 1 to 10, including revert, save, and precheck phases.
 */
namespace Core.Db.Models.ImportStuff;

public enum ImportStatus
{
    Activated = 1,
    InProgress = 2,
    DoneSuccess = 3,
    DoneFailed = 4,
    Reverting = 5,
    Saved = 6,
    Saving = 7,
    Cleared = 8,
    Prechecking = 9,
    PrecheckSuccess = 10
}
