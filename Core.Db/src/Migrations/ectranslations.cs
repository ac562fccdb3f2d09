/*
 * Adds display strings for the Evidence.com settings and views by running one raw SQL batch in Up.
 * The batch fills a table variable with name and default-text pairs, inserts the names not yet in
 * CustomStringNames, then gives value rows to names that have none. Down makes no schema or data
 * change.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    /// <summary>
    /// manual migration to add translations.  
    /// </summary>
    [DbContext(typeof(TrackerContext))]
    [Migration("20210512141839_ec-translations")]
    public partial class ectranslations : Migration
    {
        /// <summary>
        /// Rerunning the batch adds no duplicates, because each insert is filtered by a right join
        /// whose null Id marks rows that are missing.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The second insert works over every name, not only the new ones. A name with no value
            // rows is crossed with all LanguageTemplates, so with three templates it gets three
            // values, each set to its DefaultValue. A name that already has a value for any
            // template gets none.
            migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'ORGS.SETTINGS.EC_CONFIG', 'Evidence.com Integration'
					union all
				SELECT  'ORGS.SETTINGS.EC_ENABLED', 'Enabled'
					union all
				SELECT  'ORGS.SETTINGS.EC_PARTNER_ID.LABEL', 'Agency Id'
					union all
				SELECT  'ORGS.SETTINGS.EC_CLIENT_ID.LABEL', 'Client Id'
					union all
				SELECT  'ORGS.SETTINGS.EC_SECRET.LABEL', 'Secret'
					union all
				SELECT  'ORGS.SETTINGS.EC_WORKFLOW.LABEL', 'Alternate Workflow (no case use)'
					union all
				SELECT  'ORGS.SETTINGS.EC_WORKFLOW.TOOLTIP', 'Alternate workflow obtains the data directly from the evidence endpoint.  It uses the case number as the external Id'
					union all
				SELECT  'EC.TITLE', 'Evidence.com'
					union all
				SELECT  'EC_TYPE', 'Type'
					union all
				SELECT  'EC_STATUS', 'Status'
					union all
				SELECT  'EC_TITLE', 'Title'
					union all
				SELECT  'EC_DESCRIPTION', 'Description'
					union all
				SELECT  'EC_RECORDED_ON', 'Date Recorded'
					union all
				SELECT  'EC_UPLOADED_ON', 'Date Uploaded'
					union all
				SELECT  'EC_MODIFIED_ON', 'Date Modified'
					union all
				SELECT  'EC_SIZE_MB', 'Size(Mb)'
					union all
				SELECT  'EC_CATEGORIES', 'Categories'
					union all
				SELECT  'EC_FILE_TYPE', 'File Type'
					union all
				SELECT  'EC_TAGS', 'Tags'
					union all
				SELECT  'EC_LOCATION', 'Location'
					union all
				SELECT  'EC_CONTENT_TYPE', 'Content Type'
					union all
				SELECT  'EC_FILENAME', 'Filename'
					union all
				SELECT  'EC_DELETED_ON', 'Deleted On'
					union all
				SELECT  'EC_OWNER', 'Owner'
					union all
				SELECT  'EC_UPLOADED_BY', 'Uploaded By'
					union all
				SELECT  'EC_CASE_NUMBER', 'Case #'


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
        /// Left empty, so rolling back keeps the inserted names and values.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
