/*
 * Read-only note link: owning entity id, note type, and office id.
 */
namespace Core.Db.Models
{
    public interface INote
    {
        long EntityId { get; }
        NoteTypeEnum NoteType { get; }
        long OfficeId { get; }
    }
}
