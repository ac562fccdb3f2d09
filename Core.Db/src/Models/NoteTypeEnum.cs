/*
 * Entity kind a note belongs to; Cases is 0, the default.
 */
namespace Core.Db.Models;

public enum NoteTypeEnum
{
    Cases = 0,
    Items = 1,
    Persons = 2,
    Tasks = 3
}
