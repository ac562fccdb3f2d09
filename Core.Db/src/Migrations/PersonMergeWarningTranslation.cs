/*
 * Adds two person-merge message strings to the custom string tables with one raw SQL batch,
 * skipping any name that already exists. It then creates a value row for each language template,
 * holding the default text, for every string name that has no value rows yet.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;


namespace Core.Db.Migrations
{
	[DbContext( typeof( TrackerContext ) )]
	[Migration( "20220207214409_PersonMergeWarningTranslation" )]
	public partial class PersonMergeWarningTranslation : Migration
	{
		protected override void Up( MigrationBuilder migrationBuilder )
		{
			// The second insert runs after the first, so new names are included. A name with
			// values under any template is skipped, and the passed false keeps the batch inside
			// the migration transaction.
			migrationBuilder.Sql( @"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'PERSON.MERGED.TITLE', 'Person Merged into other person'
				UNION
				SELECT  'PERSON.MERGED.DETAILS', 'The person you are trying to edit has been merged into other person. The new person will be loaded.'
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
			", false );
		}


		protected override void Down( MigrationBuilder migrationBuilder )
		{

		}
	}
}
