/*
 * Seeds task reference data, then points each existing row in Tsks at its organization's 'General'
 * task type and declares TaskTypeId as a non-nullable bigint.
 */
using Core.Db.Helpers;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230502155934_task-types-populate")]
    public partial class tasktypespopulate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The four seed calls run before the UPDATE, so any TaskTypes rows they insert are
            // already there when the join reads them.
            MigrationsHelper.SeedTaskTypes(migrationBuilder);
            MigrationsHelper.SeedTaskSubTypes(migrationBuilder);
            MigrationsHelper.SeedTaskActions(migrationBuilder);
            MigrationsHelper.SeedTaskTemplates(migrationBuilder);

            // Rows in Tsks whose OrganizationId has no 'General' task type find no match and keep
            // their current TaskTypeId.
            migrationBuilder.Sql(@"
                UPDATE 
	                t
                SET 
	                t.[TaskTypeId] = tt.[Id]
                FROM 
	                [Tsks] t

	                JOIN (SELECT * FROM [TaskTypes] WHERE [Name] = 'General') tt
	                ON (t.[OrganizationId] = tt.[OrganizationId])");

            // Runs after the UPDATE, so each matched task already has a type when the column is
            // declared not nullable.
            migrationBuilder.AlterColumn<long>(
                name: "TaskTypeId",
                table: "Tsks",
                type: "bigint",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "bigint");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
