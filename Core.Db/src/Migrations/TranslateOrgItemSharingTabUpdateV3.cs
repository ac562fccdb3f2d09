/*
 * Entity Framework Core migration that rewrites the default text of three organization
 * item-sharing alert strings and overwrites their stored values with the new defaults. Up runs one
 * raw SQL batch; Down does nothing, so reverting keeps the new text.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Core.Db;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230117141638_TranslateOrgItemSharingTabUpdateV3")]
    public partial class TranslateOrgItemSharingTabUpdateV3 : Migration
    {
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The batch puts name/text pairs in a table variable and updates DefaultValue on
			// matching CustomStringNames rows. It then copies each new default into every
			// CustomStringValues row linked by id, replacing any customised text. Names with no
			// match are skipped and no rows are inserted. Passing false keeps the SQL inside the
			// migration transaction.
			migrationBuilder.Sql(@"
			   DECLARE @stringsToUpdate TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)
 
				INSERT INTO @stringsToUpdate (csname , csvalue)
				SELECT 'ORG_ITEM_SHARING.ALERT_ADD_ORGANIZATION', 'Are you sure you want to add a permission to share items with {{OrganizationName}} and send a request to Org Admin of this organization?'
				 UNION ALL
				SELECT 'ORG_ITEM_SHARING.ALERT_REJECT','Are you sure you want to reject a permission request to share items with {{OrganizationName}}?'
				 UNION ALL
				SELECT 'ORG_ITEM_SHARING.ALERT_APPROVE','Are you sure you want to approve a permission request to share items with {{OrganizationName}}?'
				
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

			", false);
		}

		/// <summary>
		/// An empty body means rolling back this migration restores neither the earlier defaults
		/// nor the replaced values.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
