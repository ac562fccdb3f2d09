/*
 * Rewrites the default text of one custom string and resets every stored value of that string to
 * it, using a single raw SQL batch run when the migration is applied.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using System;

#nullable disable

namespace Core.Db.Migrations
{
	[Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(TrackerContext))]
	[Migration("20220311083125_TranslateCaseItemsTypeahead")]
	public partial class TranslateCaseItemsTypeahead : Migration
    {
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// Only existing names are touched, because the join inserts nothing; if the name is
			// absent, neither update changes anything. The second update copies the new default
			// over every linked value, replacing customised text.
			migrationBuilder.Sql(@"
				DECLARE @stringsToUpdate TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
 
				INSERT INTO @stringsToUpdate (csname , csvalue)
				SELECT  'TP_CASE_ITEMS_TYPEAHEAD.PLACEHOLDER', 'Type an item description, org #, or item # within your case...'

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
						WHERE v.CustomStringNameId = n.Id;
			");
		}

		/// <summary>
		/// Rolling back changes no data, so the new text stays.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
