/*
 * Entity Framework Core migration that relabels the export-all item list string as a CSV export
 * using raw SQL. Up changes both the default text and the stored values still set to the old text.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20210918201240_update-translation-export-to-csv")]
	public partial class updatetranslationexporttocsv : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The default is always updated, but the subquery limits the second update to values
			// still exactly 'All', so values set to other text stay untouched.
			migrationBuilder.Sql(@"
				-- Update 'ITEMS.LIST.EXPORT_ALL' from 'All' to 'All - CSV'


				-- 1. Update [CustomStringNames] - [Default Value]
				UPDATE
					[CustomStringNames]
				SET 
					[DefaultValue] = 'All - CSV'
				WHERE
					[Name] = 'ITEMS.LIST.EXPORT_ALL'


				-- 2. Update [CustomStringValues] - [Value]
				UPDATE 
					[CustomStringValues]
				SET 
					[Value] = 'ALL - CSV'
				WHERE
					Id IN (
						SELECT
							V.Id
						FROM
							[CustomStringNames] N

							JOIN [CustomStringValues] V
							ON (N.Id = V.CustomStringNameId)

						WHERE
							N.[Name] = 'ITEMS.LIST.EXPORT_ALL'
						AND V.[Value] = 'All'
				)");
		}

		/// <summary>
		/// Down is empty, so rolling back this migration does not restore the earlier text.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
