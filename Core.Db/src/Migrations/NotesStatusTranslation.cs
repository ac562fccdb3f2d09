/*
 * Adds the custom string NOTES.STATUS, defaulting to 'Status', through raw SQL, then gives every
 * language template a value row for each string name that has no values yet.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220106174155_NotesStatusTranslation")]
    public partial class NotesStatusTranslation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
			// The right join with n.Id null inserts only names not already present, so reruns add
			// nothing. The second insert is not limited to NOTES.STATUS: any name with no value
			// rows gets one per template, copying its default.
			migrationBuilder.Sql(
            	@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'NOTES.STATUS', 'Status'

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
        /// Empty, so reverting this migration leaves the inserted rows in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
