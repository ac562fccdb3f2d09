/*
 * Entity Framework Core migration that adds one translation entry by running raw SQL that calls a
 * stored procedure; rolling it back changes nothing.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20230619140049_TransactionWarningCustomString")]
	public partial class TransactionWarningCustomString : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// EXEC fails unless the AddTranslation procedure already exists in the database.
			migrationBuilder.Sql(@"		    
                EXEC AddTranslation 'TRANSACTION.BY.QUERY.SHARED_ITEMS_NOT_INCLUDED', 'Items shared among Organizations are not included in the transaction'
                GO
			");
		}

		/// <summary>
		/// With an empty body, reverting this migration leaves the translation row in place.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
			
		}
	}
}
