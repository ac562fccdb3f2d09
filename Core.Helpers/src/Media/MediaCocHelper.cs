/*
 * Records chain of custody events for media. Each call opens its own context, adds one MediumCoC
 * row linking the medium to the transaction's entity, the acting user and an optional folder, and
 * saves it at once.
 */
using Core.Db;
using Core.Db.Models;

namespace Core.Helpers.Media
{
    public class MediaCocHelper : IMediaCocHelper
    {
        private readonly Func<TrackerContext> dbFactory;

        public MediaCocHelper(Func<TrackerContext> dbFactory)
        {
            this.dbFactory = dbFactory;
        }

        /// <summary>
        /// Adds a chain of custody row for a medium of a transaction, dated now.
        /// </summary>
        public async Task AddCoC(MediaUploadType mediaType, long transactionId, long mediumId, long userId, long? folderId, ActivityType activityType)
        {
            using (var db = dbFactory())
            {
                // EntityId takes the transaction id, and MediaType says which kind of entity that
                // id refers to.
                db.MediumCoCs.Add(new MediumCoC
                {
                    MediumId = mediumId,
                    MediaType = mediaType,
                    EntityId = transactionId,
                    UserId = userId,
                    ActivityDate = DateTimeOffset.UtcNow,
                    ActivityType = activityType,
                    MediaFolderId = folderId
                });
                // The acting user is passed to the context's save overload as well as stored on
                // the row.
                await db.SaveChangesAsync(userId);
            }
        }
    }
}
