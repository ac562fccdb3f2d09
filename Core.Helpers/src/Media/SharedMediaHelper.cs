using Core.Db;
using Core.Db.Models;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.Media
{
    public class SharedMediaHelper : ISharedMediaHelper
    {
        private readonly Func<TrackerContext> dbFactory;

        public SharedMediaHelper(Func<TrackerContext> dbFactory)
        {
            this.dbFactory = dbFactory;
        }

        /// <summary>
        /// Marks the item's media shared with another organization as returned, once the item is
        /// back with its creating organization.
        /// </summary>
        public async Task SetReturned(long itemId)
        {
            using (var db = dbFactory())
            {
                var sharedMedia = await db.MediumSharedItem
                    .Where(s => s.Medium.MediaType == MediaUploadType.Item && s.Medium.EntityId == itemId && !s.IsItemReturned)
                    .ToListAsync();
                sharedMedia.ForEach(s => s.IsItemReturned = true);
                await db.SaveChangesAsync();
            }
        }
    }
}
