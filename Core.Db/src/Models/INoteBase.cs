/*
 * Two note shapes: a live note tied to an entity and an office, and a history copy that points
 * back to its note through NoteId instead. Both keep text, category, author, date, and an Active
 * flag.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public interface INoteBase
    {
        long Id { get; set; }
        string Text { get; set; }
        long? NoteCategoryId { get; set; }
        long UserId { get; set; }
        DateTimeOffset Date { get; set; }
        long OfficeId { get; set; }
        long EntityId { get; set; }
        bool Active { get; set; }
    }

    public interface INoteHistoryBase
    {
        long Id { get; set; }
        string Text { get; set; }
        long? NoteCategoryId { get; set; }
        long UserId { get; set; }
        DateTimeOffset Date { get; set; }
        long NoteId { get; set; }
        bool Active { get; set; }
    }
}
