/*
 * What an export covers: top-level lists, cross-entity lists such as a case's items or a person's
 * recovered items, transaction kinds, notes, histories, users, and tasks, numbered 0 to 22.
 */
namespace Core.Db.Models;

public enum ExportModelTypeEnum
{
    Items = 0,
    Cases = 1,
    People = 2,
    CaseItems = 3,
    CasePeople = 4,
    ItemCases = 5,
    Disposals = 6,
    CheckIns = 7,
    CheckOuts = 8,
    Moves = 9,
    Transfers = 10,
    Media = 11,
    Notes = 12,
    NoteTasks = 13,
    PersonCases = 14,
    PersonItemsRecoveredBy = 15,
    PersonItemsCustodian = 16,
    PersonItemsBelongingTo = 17,
    CaseHistory = 18,
    ItemHistory = 19,
    PeopleHistory = 20,
    Users = 21,
    Tasks = 22
}
