/*
 * What an uploaded media file attaches to; Case is 0.
 */
namespace Core.Db.Models;

public enum MediaUploadType
{
    Case = 0,
    Item = 1,
    Person = 2,
    Unassigned = 3,
    Task = 4,
    CheckIn = 5,
    CheckOut = 6,
    Transfer = 7,
    Move = 8,
    Disposal = 9
}
