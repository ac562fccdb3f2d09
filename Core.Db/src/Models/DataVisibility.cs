/*
 * Visibility levels, public, organization-only and office-only, numbered 1 to 3; 0 is unnamed.
 */
namespace Core.Db.Models;

public enum DataVisibility
{
    Public = 1,
    OrganizationPrivate = 2,
    OfficePrivate = 3
}
