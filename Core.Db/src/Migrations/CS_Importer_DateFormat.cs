
/*
 * Entity Framework Core migration that seeds two importer date-format message strings into the
 * custom string tables, adding each name only if it is absent and then creating one value row per
 * language template for names that have no values yet.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using System.Data.Common;

namespace Core.Db.Migrations {
	[DbContext(typeof(TrackerContext))]
	[Migration("20220114174439_CS_Importer_DateFormat")]
	public partial class CS_Importer_DateFormat: Migration {

		protected override void Up(MigrationBuilder migrationBuilder) {
			// The right joins with null checks make both inserts skip existing rows; the second
			// one fills in any name with no value rows, not only these two. Passing false keeps
			// the script inside the migration transaction.
			migrationBuilder.Sql(@"
				 DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'IMPORTER.MESSAGE_DATE_FORMAT_SETTINGS', 'Please note that in ''Use user settings'' mode importer supports only format from user settings for date fields. Your setting is: {{p0}}'
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'IMPORTER.MESSAGE_DATE_FORMAT_DEFAULT', 'Please note that in ''Default'' mode importer supports only month/day format for date fields i.e. mm/dd/yyyy, yyyy-mm-dd, etc.'

			   INSERT INTO CustomStringNames(Name, DefaultValue)
					SELECT
						s.csname, s.csvalue
					FROM
						CustomStringNames n
							right join @stringsToAdd s
							ON n.Name = s.csname
					WHERE n.Id is null;

			  INSERT INTO CustomStringValues(CustomStringNameId, Value, LanguageTemplateId)
					SELECT
						n.Id, n.DefaultValue, t.Id
					 FROM
						CustomStringValues v
							right join CustomStringNames n
							ON v.CustomStringNameId = n.Id,
								LanguageTemplates t

					WHERE v.Id is null;
			", false);
		}

		/// <summary>
		/// Down removes nothing, so rows inserted by Up remain after rollback.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder) {

		}
	}
}
