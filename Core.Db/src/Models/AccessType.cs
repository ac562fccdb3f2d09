/*
 * Permission action codes: basic list/get/update/create/delete, admin scopes, owner-only variants,
 * tag-creation kinds; None is 0.
 */
namespace Core.Db.Models;

public enum AccessType
{
    None = 0,
    List = 1,
    Get = 2,
    Update = 3,
    Create = 4,
    Delete = 5,
    Any = 6,
    SystemAdmin = 7,
    OrgAdmin = 8,
    IfOwner = 9,
    AnyInOrg = 10,
    CreateOrgTag = 11,
    CreateGroupTag = 12,
    CreateUserTag = 13,
    IfOwnerUpdate = 14,
    IfOwnerDelete = 15,
    Checkin = 16,
    Undispose = 17
}
