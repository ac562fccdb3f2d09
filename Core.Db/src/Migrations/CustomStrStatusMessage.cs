/*
 * Migration that adds a status-selection prompt as a custom string and seeds its values, writing
 * only rows that are still missing so a rerun adds nothing twice.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211018190155_CustomStrStatusMessage")]
    public partial class CustomStrStatusMessage : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
			// The first right join keeps only staged names not yet stored; the second gives each
			// name with no value row at all one row per language template, copied from its
			// default.
			migrationBuilder.Sql(@"
				  DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)				
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'GENERAL.PLEASE_SELECT_STATUS_MESSAGE', 'Please select at least one status' 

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
			");
		}

        /// <summary>
        /// Rolling back leaves the inserted strings in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
