/*
 * Entity kinds an import can target, numbered 1 to 10.
 */
namespace Core.Db.Models.ImportStuff;

public enum EntityType
{
    Case = 1,
    User = 2,
    Item = 3,
    ChainOfCustody = 4,
    Person = 5,
    Medium = 6,
    LegacyCoC = 7,
    Notes = 8,
    LegacyTasks = 9,
    Location = 10
}
