/*
 * Entity Framework migration that recreates a SQL Server stored procedure for reserving a block of
 * item-history ids per organization. Up drops any existing copy, then creates one that adds the
 * item count to the organization's counter in a serializable transaction and returns the value
 * from before the increment.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220815230602_FixSeqOrgItemHistoryId")]
    public partial class FixSeqOrgItemHistoryId : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            var procName = "GetNextOrgItemHistoryIdWithIncrement";
            // The OBJECT_ID check with type 'P' skips the drop when the procedure does not exist,
            // so Up also runs on databases without it.
            var dropSql = $@"
                IF OBJECT_ID('dbo.{procName}', 'P') IS NOT NULL
                    DROP PROC dbo.{procName}
                ";
            migrationBuilder.Sql(dropSql);

            // CREATE PROCEDURE must be alone in its batch, so it runs through EXEC. For example,
            // with the counter at 100 and @itemCount 5, the column becomes 105 and 100 is
            // returned, so the caller owns ids 100 to 104.
            migrationBuilder.Sql(sql: @"
                EXEC('		CREATE PROCEDURE [dbo].[GetNextOrgItemHistoryIdWithIncrement] 
	
			@OrgId BIGINT,
			@itemCount BIGINT,
			@NextOrgItemHistoryId BIGINT OUTPUT
			-- This procedure will set a new NextOrgHistoryId using item count
			-- then return the value stored prior to the update
			AS
			BEGIN
			/* This procedure gets the current NextOrgItemHistory value,
				increments the value by the number of items,
				then returns the original value
			*/
			SET NOCOUNT ON;
			SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;

			BEGIN TRANSACTION

				UPDATE dbo.Organizations WITH (ROWLOCK)
				SET @NextOrgItemHistoryId = NextOrgItemHistoryId += @itemCount
				WHERE Id = @OrgId;
				
			COMMIT TRANSACTION

				SET @NextOrgItemHistoryId -= @itemCount
				SELECT @NextOrgItemHistoryId AS NextOrgItemHistoryId;

			END
			')");

        }

        /// <summary>
        /// Down is empty, so rolling back leaves the recreated procedure in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}
