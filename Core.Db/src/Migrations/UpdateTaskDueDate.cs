/*
 * Migration that clears the due date on every task row whose status id is 3, using one raw SQL
 * update.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations;
    [DbContext(typeof(TrackerContext))]
    [Migration("20220131220152_UpdateTaskDueDate")]
    public partial class UpdateTaskDueDate : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The update runs directly against the dbo.Tsks table with no schema change, and rows
            // whose due date is already null stay null.
            migrationBuilder.Sql(@"
				update dbo.Tsks set DueDate = NULL where Status_Id = 3
			");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            
        }
    }
