/*
 * Entity kind a task attaches to; Case is 0.
 */
namespace Core.Db.Models;

public enum TaskAttachmentType
{
    Case = 0,
    Item = 1,
    Person = 2
}
