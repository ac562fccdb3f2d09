/*
 * Holds one note history entry as settable properties with no logic; NoteCategoryId is nullable,
 * so an entry may have no category.
 */
using Core.Db.Helpers;

using System;

namespace Core.Db.Mongo
{
    public class NoteHistoryViewModel : INoteHistory, IEntity
    {
        public long Id { get; set; }
        public long NoteId { get; set; }
        public string Text { get; set; }
        public long UserId { get; set; }
        public long? NoteCategoryId { get; set; }
        public DateTimeOffset Date { get; set; }
        public bool Active { get; set; }
    }
}
