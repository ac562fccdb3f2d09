/*
 * An Entity Framework Core migration that adds a covering nonclustered index to SavedSearches in
 * Up, and drops the same index by name in Down.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	/// <inheritdoc />
	[DbContext(typeof(TrackerContext))]
	[Migration("20211021151700_SavedSearchAddNonClusteredIndex")]
	public partial class SavedSearchAddNonClusteredIndex :
		Migration
	{
		/// <inheritdoc />
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// Raw T-SQL: key order Active, OrganizationId, UserId supports seeks filtering on
			// leading columns, and the INCLUDE columns let queries read those fields without
			// base-table lookups.
			migrationBuilder.Sql(@"
				CREATE NONCLUSTERED INDEX IX_ActiveOrganizationIdUserId_Included
				  ON SavedSearches(Active, OrganizationId, UserId)
  				INCLUDE (Id, Name, Model, SearchParameters, IsCopied, IsHistorySearch)
            ");
		}

		/// <inheritdoc />
		protected override void Down(MigrationBuilder migrationBuilder)
		{
			// The index and table names must match those created in Up.
			migrationBuilder.DropIndex("IX_ActiveOrganizationIdUserId_Included", "SavedSearches");
		}

	}
}
