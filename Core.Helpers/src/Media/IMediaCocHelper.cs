using Core.Db.Models;

namespace Core.Helpers.Media
{
    /// <summary>
    /// Chain of custody rows of media.
    /// </summary>
    public interface IMediaCocHelper
    {
        Task AddCoC(MediaUploadType mediaType, long transactionId, long mediumId, long userId, long? folderId, ActivityType activityType);
    }
}
