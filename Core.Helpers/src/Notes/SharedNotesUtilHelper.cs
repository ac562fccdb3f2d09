/*
 * Marks as returned every shared-note row whose note belongs to the given entity id and is not yet
 * returned. It works in its own context and saves all the changes together.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.Notes
{
    public class SharedNotesUtilHelper : ISharedNotesUtilHelper
    {
        private readonly Func<TrackerContext> dbFactory;

        public SharedNotesUtilHelper(Func<TrackerContext> dbFactory)
        {
            this.dbFactory = dbFactory;
        }

        /// <summary>
        /// Marks the item's notes shared with another organization as returned.
        /// </summary>
        public async Task SetReturned(long itemId)
        {
            using var db = dbFactory();
            // Only rows still marked not returned are loaded, so a second call for the same item
            // finds none and changes nothing.
            foreach (var sharedNote in await db.NoteSharedItem.Where(s => s.NoteItem.EntityId == itemId && !s.IsItemReturned).ToListAsync())
                sharedNote.IsItemReturned = true;
            await db.SaveChangesAsync();
        }
    }
}
