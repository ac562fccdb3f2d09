/*
 * Entity a field applies to; NotSupported sits apart at 99.
 */
namespace Core.Db.Models;

public enum FieldEntityType
{
    Case = 0,
    Item = 1,
    Person = 2,
    NotSupported = 99
}
