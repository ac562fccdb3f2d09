/*
 * Upload states; Queued is 0 and the default for new values.
 */
namespace Core.Db.Models;

public enum MediaUploadStatus
{
    Queued = 0,
    Uploading = 1,
    Complete = 2,
    Interrupted = 3,
    Error = 4,
    MediaTypeIdNotFound = 5
}
