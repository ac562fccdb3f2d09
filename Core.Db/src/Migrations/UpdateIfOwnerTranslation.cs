/*
 * Seeds three owner-permission message keys with their English default text, then gives every
 * string name that has no value at all one value row per language template, using that default
 * text.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20220314194421_UpdateIfOwnerTranslation")]
	public partial class UpdateIfOwnerTranslation : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The first right join with n.Id null keeps only keys missing from CustomStringNames,
			// so existing keys are skipped. The second is not limited to these keys, and a name
			// with any value already is skipped for every template. Example: a new key with three
			// templates gets three rows.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
                SELECT 'ITEM.NO_UPDATE_PERMISSIONS.OWNER', 'You don''t have permissions to update this item'
                union all
                SELECT 'CASE.NO_UPDATE_PERMISSIONS.OWNER', 'You don''t have permissions to update this Case'
                union all
                SELECT 'ITEM.REMOVE_FROM_CASE_NO_PERMISSIONS', 'You don''t have permissions to remove Items from this Case'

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
		/// Rolling back leaves the inserted rows in place.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
