/*
 * Adds localized message strings for permission and lookup failures to the custom string tables,
 * then gives every custom string name that has no stored values a default value per language
 * template. Both steps run as one SQL batch from Up.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <summary>
    /// Initializes the required string value for owner update
    /// </summary>
    [DbContext(typeof(TrackerContext))]
    [Migration("20220610140916_IfOwnerUpdateTranslation")]
    public partial class IfOwnerUpdateTranslation : Migration
	{
		/// <summary>
		/// Only adds rows, so rerunning the batch adds no duplicate names or values.
		/// </summary>
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The right join with "n.Id is null" keeps only staged names not yet in
			// CustomStringNames. The second insert covers any name with no value rows at all, not
			// just these, and cross joins LanguageTemplates: two templates give two values per
			// such name. With no templates it inserts nothing.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'ITEM.NO_UPDATE_PERMISSIONS_FOR_ALL', 'You do not have permissions to update all selected item(s)'
					union all
				SELECT  'CASE.NO_UPDATE_PERMISSIONS_FOR_ALL', 'You do not have permissions to update all selected case(s)'
					union all
				SELECT  'NOTE.NO_UPDATE_PERMISSIONS_FOR_ALL', 'You do not have permissions to update all selected note(s)'
					union all
				SELECT  'MEDIA.NO_UPDATE_PERMISSIONS_FOR_ALL', 'You do not have permissions to update all selected note(s)'
                    union all
                SELECT  'OFFICE.OFFICE_FOR_ENTITY_NOT_FOUND', 'Office for entity not found'
                    union all
                SELECT  'MEDIA.UPDATE_PERMISSION_DENIED', 'You do not have permission to update this media'
                    union all
                SELECT  'MEDIA.CREATE_PERMISSION_DENIED_FOR_ENTITY', 'You have no Create Media access for this entity'
                    union all
				SELECT 'REPORT.NO_UPDATE_PERMISSIONS', 'You do not have permissions to update the selected Report'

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
		/// Does nothing, so rolling back leaves the inserted strings in place.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{

		}
	}
}
