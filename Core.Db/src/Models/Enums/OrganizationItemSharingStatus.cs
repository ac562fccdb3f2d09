/*
 * Sharing request states; Pending is 0, the default of an unset field.
 */
namespace Core.Db.Models.Enums;

public enum OrganizationItemSharingStatus
{
    Pending = 0,
    Active = 1,
    Rejected = 2,
    Canceled = 3
}
