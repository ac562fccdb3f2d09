/*
 * Which entity a form targets; All is 0 and the default.
 */
namespace Core.Db.Models.Enums;

public enum FormType
{
    All = 0,
    Cases = 1,
    Items = 2,
    People = 3,
    Tasks = 4
}
