/*
 * Creates a SQL Server stored procedure that reserves a block of item history ids for one
 * organization by advancing its counter; Down drops the procedure.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;


namespace Core.Db.Migrations {
	[DbContext(typeof(TrackerContext))]
	[Migration("20220216191407_ItemHistOrgIdWthIncremen")]
	public partial class ItemHistOrgIdWthIncremen : Migration {
		protected override void Up(MigrationBuilder migrationBuilder) {
			// EXEC wraps the CREATE PROCEDURE because it must start its own batch. The UPDATE adds
			// @itemCount to the counter and sets the output parameter to the new value, while the
			// SELECT returns the block's first id. For example, counter 10 and count 3 store 13
			// and return 10.
			migrationBuilder.Sql(@"
				-- Make it right
				EXEC('CREATE PROCEDURE [dbo].[GetNextOrgItemHistoryIdWithIncrement] 
	
					@OrgId BIGINT,
					@itemCount BIGINT,
					@NextOrgItemHistoryId BIGINT OUTPUT

				AS
				BEGIN

					SET NOCOUNT ON;
					SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;

					BEGIN TRANSACTION

					UPDATE dbo.Organizations WITH (ROWLOCK)
					SET @NextOrgItemHistoryId = NextOrgItemHistoryId += @itemCount
					WHERE Id = @OrgId;
				
					COMMIT TRANSACTION

					SELECT @NextOrgItemHistoryId - @itemCount AS NextOrgItemHistoryId;
				
				END
			')
		");

		}

		protected override void Down(MigrationBuilder migrationBuilder) {
			migrationBuilder.Sql("DROP PROCEDURE [dbo].[GetNextOrgItemHistoryIdWithIncrement]");
		}
	}
}
