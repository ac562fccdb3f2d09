/*
 * Migrates the Location translation table. Up makes its name column non-nullable, adds a
 * non-nullable short-code column, runs a named SQL script through dbScript, then installs a
 * routine built by Routine.BaseTranslationGuidRoutine for Location. Down drops that routine, drops
 * the short-code column and runs the matching Down script. Both directions call grantSchema on
 * "core" first.
 */
using System.Reflection;

using Core.Shared.Data;
using Core.Shared.Data.Templates;

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations {
	[DbContext(typeof(TrackerContext))]
	[Migration("20211221163634_location-inactive-translation")]
	public partial class locationinactivetranslation : Migration
	{
		/// <inheritdoc />
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			grantSchema(migrationBuilder, "core");
			// ------------------------
			{
				var q = migrationBuilder;
				var c = nameof(Location.translationShortCode);

				// The table name is built from nameof values, so it resolves to
				// "Locationtranslation" in schema "core".
				q.AlterColumn<string>(nameof(Location.name), $"{nameof(Location)}{nameof(BaseTracked.translation)}", schema: "core", nullable: false);
				// The default gives existing rows a value, so the new column can be created as
				// non-nullable.
				q.AddColumn<string>(c, $"{nameof(Location)}{nameof(BaseTracked.translation)}", schema: "core", defaultValue: "", nullable: false);

				{
					var r = dbScript(GetType().Assembly, "Z_Core_LocationTranslation_InactiveTranslation_Up");
					q.Sql(r);
				}
			}
			// ------------------------
			migrationBuilder.Sql(Routine.BaseTranslationGuidRoutine(nameof(Location)));
		}

		/// <inheritdoc />
		protected override void Down(MigrationBuilder migrationBuilder)
		{
			grantSchema(migrationBuilder, "core");
			// Down undoes Up in reverse order, so the routine that Up adds last is removed first.
			migrationBuilder.DropRoutine(nameof(Location));
			// ------------------------
			{
				var q = migrationBuilder;
				q.DropColumn(name: nameof(Location.translationShortCode), schema: "core", table: $"{nameof(Location)}{nameof(BaseTracked.translation)}");

				{
					var r = dbScript(GetType().Assembly, "Z_Core_LocationTranslation_InactiveTranslation_Down");
					q.Sql(r);
				}
			}
			// ------------------------
		}
	}
}
