/*
 * EF Core migration for TrackerContext that seeds media-sharing and email text into the
 * localization tables. Up runs one SQL batch. It stages name and default-value pairs in a table
 * variable and adds only names not already in CustomStringNames. It then gives each name lacking
 * any value row a copy of its default for every language template.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211201064247_Add-Media-Translation")]
    public partial class AddMediaTranslation : Migration
	{
        protected override void Up(MigrationBuilder migrationBuilder)
        {
			// The right join with WHERE n.Id is null keeps only names absent from
			// CustomStringNames, so rerunning adds no duplicates. The second insert also cross
			// joins LanguageTemplates: with 3 templates, a name with no values gets 3 rows, while
			// a name with a value in any template gets none. Passing false keeps the batch inside
			// the migration transaction.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'NAV.SHARE_MEDIA', 'Share Media'
					union all
				SELECT  'MEDIA.EXPIRYDATE', 'Expiry Date'
					union all
				SELECT  'EMAIL.MEDIA_EMAIL.SUBJECT', 'SAFE Media Access!'
					union all
				SELECT  'EMAIL.MEDIA_EMAIL.BODY', '<h1>MEDIA ACCESS GRANTED</h1>
																You have been granted access to one or more media files from {0}. This access will expire after {1}.
																<br>Accessing this file will also be recorded. Please comply with all agency rules for accessing this file.<ul>{2}</ul>  
																<br>  
																<br>  Thanks,  
																<br>  
																<br>  
																The SAFE team!'
					union all
				SELECT  'GENERAL.MEDIA_EMAIL_COC', 'External Media Access'
					union all
				SELECT  'MEDIA.EMAIL_MEDIA', 'Email Media'
					union all
				SELECT  'MEDIA.EMAIL_MEDIA.SUCCESS_MESSAGE', 'Invite Email(s) Sent!'
					union all
				SELECT  'ORGS.SETTINGS.MEDIA_ACCESS_HEADING', 'Media Access Settings'
					union all
				SELECT  'ORGS.SETTINGS.MEDIA_ACCESS.EXPIRATION_LABEL', 'Expires After'
					union all
				SELECT  'MEDIA.SHARE_MEDIA', 'Share Media'
					union all
				SELECT  'MEDIA.ACTIVITY.DATE', 'Activity Date'
					union all
				SELECT  'MEDIA.COUNT', 'Media Count'
					union all
				SELECT  'MEDIA.COC', 'COC'
					union all
				SELECT  'MEDIA_EMAIL_VERIFY.SUBJECT', 'SAFE Media Email Verification Code!'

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
        /// Rolling back removes none of the rows Up inserted.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
