/*
 * Seeds the display strings for an organization item sharing settings tab when this migration is
 * applied. Up runs one SQL batch that first adds each missing string name with its English
 * default, then gives value rows to names that have none, one per language template. Down is
 * empty, so rolling back runs no SQL.
 */
#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220721150157_TranslateOrgItemSharingTab")]
    public partial class TranslateOrgItemSharingTab : Migration
    {
        /// <summary>
        /// Safe to rerun, because both inserts add only rows that are absent.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The right join with n.Id null keeps only table-variable names not yet in
            // CustomStringNames. The comma joins every language template to each name. The v.Id
            // null filter then keeps any name, new or older, with no value row at all. A name
            // holding even one value is skipped. If all 17 names are new and there are 3
            // templates, that gives 51 value rows copying DefaultValue.
            migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'ORGS.SETTINGS.ORG_ITEM_SHARING.HEADING', 'Org Item Sharing'
					union all
				SELECT 'ORG_ITEM_SHARING.IS_ORG_ITEM_SHARING_ON', 'Item Sharing'
					union all
				SELECT 'ORG_ITEM_SHARING.OUTBOUND_REQUESTS', 'Outbound requests'
					union all
				SELECT 'ORG_ITEM_SHARING.INCOMING_REQUESTS', 'Incoming requests'
					union all
				SELECT 'ORG_ITEM_SHARING.BUTTON_REVOKE', 'Revoke'
					union all
				SELECT 'ORG_ITEM_SHARING.BUTTON_APPROVE', 'Approve'
					union all
				SELECT 'ORG_ITEM_SHARING.BUTTON_REJECT', 'Reject'
					union all
				SELECT 'ORG_ITEM_SHARING.ALERT_ADD_ORGANIZATION', 'Are you sure you want to add a permission to share items for {{OrganizationName}} and send a request to Org Admin of this organization?'
					union all
				SELECT 'ORG_ITEM_SHARING.ALERT_REJECT', 'Are you sure you want to reject a permission request to share items for {{OrganizationName}}?'
					union all
				SELECT 'ORG_ITEM_SHARING.ALERT_REVOKE', 'Are you sure you want to revoke a permission to share items for {{OrganizationName}}?'
					union all
				SELECT 'ORG_ITEM_SHARING.ALERT_APPROVE', 'Are you sure you want to approve a permission request to share items for {{OrganizationName}}?'
					union all
				SELECT 'ORG_ITEM_SHARING.ALERT_REQUEST_EXISTS', 'Item Sharing request for selected organization already exists'
					union all
				SELECT 'ORG_ITEM_SHARING.STATUS_PENDING', 'Pending'
					union all
				SELECT 'ORG_ITEM_SHARING.STATUS_ACTIVE', 'Active'
					union all
				SELECT 'ORG_ITEM_SHARING.STATUS_REJECTED', 'Rejected'
					union all
				SELECT 'ORG_ITEM_SHARING.STATUS_CANCELED', 'Canceled'
					union all
				SELECT 'TP_ORGANIZATION_TYPEAHEAD.PLACEHOLDER', 'Organizations for search'
				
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
        /// Intentionally left with no reverse SQL, so the seeded names and values remain after
        /// rollback.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
