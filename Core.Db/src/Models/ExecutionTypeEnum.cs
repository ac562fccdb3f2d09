/*
 * Trigger kinds, including a combined CreatedOrEdited; Created is 0.
 */
namespace Core.Db.Models;

public enum ExecutionTypeEnum
{
    Created = 0,
    Edited = 1,
    CreatedOrEdited = 2,
    FieldEdited = 3,
    CustomFieldEdited = 4,
    Transaction = 5
}
