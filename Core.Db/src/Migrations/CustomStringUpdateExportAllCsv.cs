/*
 * EF Core migration that sets the default text of the ITEMS.LIST.EXPORT_ALL custom string to 'All
 * - CSV' and copies it into stored values that still read 'ALL - CSV'.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable 8981
namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20220328161338_CustomStringUpdateExportAllCsv")]
	public partial class CustomStringUpdateExportAllCsv : Migration
	{
		protected override void Up( MigrationBuilder migrationBuilder )
		{
			// The first UPDATE only changes names that already exist and inserts none. The second
			// reads n.DefaultValue, so it must run after the first to pick up the new text.
			migrationBuilder.Sql(@"
			   DECLARE @stringsToUpdate TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)
 
				INSERT INTO @stringsToUpdate (csname, csvalue)
				SELECT 'ITEMS.LIST.EXPORT_ALL', 'All - CSV'

				UPDATE CustomStringNames
				   SET Name = s.csname,
					   DefaultValue = s.csvalue
				  FROM CustomStringNames AS n 
				 INNER JOIN @stringsToUpdate as s
						 ON n.Name = s.csname
				 WHERE n.Name = s.csname;

				UPDATE CustomStringValues
				   SET value = n.DefaultValue
				  FROM CustomStringValues AS v
				 INNER JOIN CustomStringNames AS n
					ON v.CustomStringNameId = n.Id
				 INNER JOIN @stringsToUpdate AS s
					ON n.Name = s.csname
				 WHERE v.CustomStringNameId = n.Id
                   AND v.Value = 'ALL - CSV';
			" );
		}

		/// <summary>
		/// Rolling back leaves the updated strings unchanged.
		/// </summary>
		protected override void Down( MigrationBuilder migrationBuilder )
		{
		}
	}
}
#pragma warning restore 8981
