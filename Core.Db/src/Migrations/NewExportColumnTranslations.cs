/*
 * Adds seven export-column translation keys with English default text, then gives every language
 * template a value for them. The SQL inserts only names not already present, so existing keys keep
 * their text, and reverting the migration leaves these rows in place.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
	/// <inheritdoc />
	[DbContext(typeof(TrackerContext))]
	[Migration("20220610210109_NewExportColumnTranslations")]
	public partial class NewExportColumnTranslations : Migration
	{
		/// <inheritdoc />
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The right join with "n.Id is null" keeps only staged names missing from
			// CustomStringNames. The second insert pairs every name that has no values at all with
			// every LanguageTemplates row, using DefaultValue. For example, seven new names and
			// three templates give 21 value rows.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)

				SELECT  'ITEM_CUSTODIAN_PERSON_ID', 'Custodian Person Id'
					UNION ALL
				SELECT  'ITEM_RECOVERED_BY_PERSON_ID', 'Recovered By Person Id'
					UNION ALL 
				SELECT  'ITEM_CREATED_BY_USER_ID', 'Created by User Id'
					UNION ALL 
				SELECT  'CASE_OFFICER_USER_AND_GROUP_IDS', 'Case Officer User/Group Ids'
					UNION ALL
				SELECT  'CASE_CREATOR_ID', 'Creator User Id'
					UNION ALL
				SELECT  'TASKS.ASSIGNED_TO_USER_IDS', 'Assigned To User Ids'
					UNION ALL
				SELECT  'TASKS.ASSIGNED_TO_USER_GROUP_IDS', 'Assigned To User Group Ids'
					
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

		/// <inheritdoc />
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
