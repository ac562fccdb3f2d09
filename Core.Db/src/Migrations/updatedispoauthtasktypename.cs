/*
 * Database migration that renames a task type in dbo.TaskTypes using raw SQL rather than model
 * changes.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230801174901_update-dispo-auth-task-type-name")]
    public partial class updatedispoauthtasktypename : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {            
            // The LIKE pattern has no wildcard characters, so it matches the same rows as an
            // equality test on that name.
            migrationBuilder.Sql(@" 
                UPDATE
                    dbo.TaskTypes 
                SET 
                    [Name] = 'Disposition Authorization' 
                WHERE 
                    [Name] Like 'Auto Disposition Authorization'
            ");
        }

        /// <summary>
        /// Reverting this migration leaves the renamed rows unchanged.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
