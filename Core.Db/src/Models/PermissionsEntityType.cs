/*
 * Entity kinds for permission checks, including one note kind per entity; None is 9, not 0, so the
 * default is Case.
 */
namespace Core.Db.Models;

public enum PermissionsEntityType
{
    Case = 0,
    Item = 1,
    Person = 2,
    Media = 3,
    NoteCase = 4,
    NoteItem = 5,
    NotePerson = 6,
    NoteTask = 7,
    Task = 8,
    None = 9,
    CheckIn = 10,
    CheckOut = 11,
    Transfer = 12,
    Move = 13,
    Disposal = 14,
    Thumbnail = 15
}
