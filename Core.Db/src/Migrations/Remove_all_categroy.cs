/*
 * Deletes the dropdown category named 'All' from CustomDropdownCategories when the migration is
 * applied.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20211210130352_remove_all_categroy")]
	public partial class Remove_all_categroy : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The IF EXISTS guard makes this a no-op when no 'All' row exists; false keeps it
			// inside the migration transaction.
			migrationBuilder.Sql(@"
				   IF EXISTS(SELECT 1 FROM [dbo].[CustomDropdownCategories] WHERE [Name] = 'All')
                        Delete from [dbo].[CustomDropdownCategories] WHERE [Name] = 'All'
			", false);
		}
		/// <summary>
		/// Empty, so rolling back does not restore deleted rows.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
