/*
 * Migration that changes only data, through raw SQL. It moves TagUsedBy from 0 to 1 on existing
 * tags and adds one model type and three access types with fixed ids. It then registers
 * translation keys and fills a value for each new key in each language template. Down is empty, so
 * rolling back leaves these rows in place.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211006191700_NewTagsTranslationAndData")]
    public partial class NewTagsTranslationAndData : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only rows holding 0 change, so running this again alters nothing.
            migrationBuilder.Sql("update TagModels set TagUsedBy=1 where TagUsedBy=0; ");
            // IDENTITY_INSERT ON allows the explicit id 43 in the identity column, and turning it
            // OFF afterwards restores generated ids for later inserts.
            migrationBuilder.Sql(@"GO
                SET IDENTITY_INSERT [dbo].[ModelTypeModels] ON
                GO
                insert into ModelTypeModels (id,Name) values (43,'TagGroups')
                SET IDENTITY_INSERT [dbo].[ModelTypeModels] OFF
                GO");

            // Same pattern, giving the three tag-creation access types the fixed ids 11, 12 and
            // 13.
            migrationBuilder.Sql(@" GO
                SET IDENTITY_INSERT [dbo].[AccessTypeModels] ON
                GO
                insert into AccessTypeModels (id,Name) values (11,'CreateOrgTag'), (12,'CreateGroupTag'), (13,'CreateUserTag')
                SET IDENTITY_INSERT [dbo].[AccessTypeModels] OFF
                GO");

            // The table variable stages key and default-text pairs. The first insert is an
            // anti-join: the right join keeps each staged key, and n.Id is null keeps only keys
            // not yet in CustomStringNames, so existing names are never duplicated. The second
            // insert covers every name that has no value row at all, matching on name only, and
            // writes its default text once per language template. With 3 templates, a new key gets
            // 3 rows, and a key with any existing value gets none.
            migrationBuilder.Sql(@"DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'TAGS.CREATE.ORG', 'Create Organization Tags'
					union all
				SELECT  'TAGS.CREATE.GROUP', 'Create group tags (allows view, create, attach and detach if you create group or are in group)'
					union all
				SELECT  'TAGS.CREATE.USER', 'Create personal tags (allows view, create, attach and detach)'
				    union all
				SELECT 'TAGS.ATTACH.ORG','Attach orgnaization tags'
				    union all
				SELECT 'TAGS.DETACH.ORG','Detach orgnaization tags'
				    union all
				SELECT 'TAGS.VIEW.ORG','View orgnaization tags'				
                    union all
                SELECT  'NAV.TAG_GROUPS', 'Tag Groups'
				    union all
				SELECT  'TAGS.LABEL.OWNER', 'Tag Used By'
				    union all
				SELECT  'TAGS.LABEL.USED_BY', 'Tag Used By'
				    union all
				SELECT  'TAGS.LABEL.Tag_GROUP', 'Tag Group'
				    union all
				SELECT  'TAG_GROUPSS.LIST.HEADING', 'Tag Groups'
				    union all
				SELECT  'TAG_GROUPS.LABEL.NAME', 'Name'
				    union all
				SELECT  'TAG_GROUPS.LABEL.NAME_PLACEHOLDER', 'Tag Group Name'
				    union all
				SELECT  'TAG_GROUPS.TAGS.ADD_NOTE', '(Group Tags, Write tags you want to create with the group. tags will be assigned to the group and will only be accessed by this group members 1 per line.)'
				    union all
				SELECT  'TAG_GROUPS.ADD.MODAL_HEADING', 'Add Tag Group'
				    union all
				SELECT  'TAG_GROUPS.LIST.BUTTON_EDIT', 'Edit'
				    union all
				SELECT  'TAG_GROUPS.LIST.ACTIVE', 'Active'
				    union all
				SELECT  'TAG_GROUPS.LABEL.TAGS_COUNT', 'Tags Count'
				    union all
				SELECT  'TAG_GROUPS.LABEL.USERS_COUNT', 'Users Count'
				    union all
				SELECT  'TAG_GROUPS.LABEL.OWNER', 'Group Owner'
				    union all
				SELECT  'TAG_GROUPS.EDIT.MODAL_HEADING', 'Edit Tag Group'
					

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
        /// Left empty, so reverting does not delete the seeded or updated rows.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
