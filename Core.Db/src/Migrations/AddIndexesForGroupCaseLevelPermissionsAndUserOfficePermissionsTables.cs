/*
 * Adds two nonclustered indexes to the permission tables through raw SQL in an EF Core migration
 * for TrackerContext; Up creates them and Down drops them by the same names, so renaming one means
 * changing both.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20221216125902_AddIndexesForGroupCaseLevelPermissionsAndUserOfficePermissionsTables")]
    public partial class AddIndexesForGroupCaseLevelPermissionsAndUserOfficePermissionsTables : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each index is keyed on one lookup column and includes the other columns, so a query
            // filtering on InitialPermissionGroupId or UserId can read those values from the index
            // alone.
            migrationBuilder.Sql(@"
                CREATE NONCLUSTERED INDEX [IX_InitialPermissionGroupId_Included_CLP] ON [dbo].[GroupCaseLevelPermissions]
                (
	                [InitialPermissionGroupId] ASC
                )
                INCLUDE([CaseLevelPermissionsEntityId],[PermissionGroupId])
                GO

                CREATE NONCLUSTERED INDEX [IX_UserId_Included_OfficeGroup] ON [dbo].[UserOfficePermissions]
                (
	                [UserId] ASC
                )
                INCLUDE([OfficeId],[GroupId])
                GO
			");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Undoes Up by dropping just these two indexes; the tables and their rows stay.
            migrationBuilder.Sql(@"
                DROP INDEX [IX_InitialPermissionGroupId_Included_CLP] ON [dbo].[GroupCaseLevelPermissions]
                GO

                DROP INDEX [IX_UserId_Included_OfficeGroup] ON [dbo].[UserOfficePermissions]
                GO
			");
        }
    }
}
