/*
 * Seeds data in an Entity Framework Core migration: Up adds two access types with fixed ids, then
 * registers four media permission messages and their per-template values, while Down changes
 * nothing.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220218095753_IfOwnerDeleteAndUpdateAccessTypes")]
    public partial class IfOwnerDeleteAndUpdateAccessTypes : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // IDENTITY_INSERT is switched on just around the insert so that the ids 14 and 15 are
            // written explicitly instead of being generated.
            migrationBuilder.Sql(@"
                GO
                SET
                    IDENTITY_INSERT [dbo].[AccessTypeModels] ON
                GO
                insert into
                    AccessTypeModels (id, Name)
                values
                    (14, 'IfOwnerUpdate'),
                    (15, 'IfOwnerDelete')
                SET
                    IDENTITY_INSERT [dbo].[AccessTypeModels] OFF
                GO
            ", suppressTransaction: false);

            // A name is inserted only when the right join finds no matching CustomStringNames row,
            // so existing names are skipped. Values come from a cross join with LanguageTemplates:
            // every name with no value row at all gets one row per template, holding its default
            // text. For example, 3 templates and the 4 new names give 12 value rows.
            migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'MEDIA.MASS_DELETE.NOT_FOUND', 'Some Selected Media not found'
				union all
                SELECT 'MEDIA.MASS_DELETE.NOT_ALL_GRANTED', 'You don''t have permission to delete all selected media'
                union all
                SELECT 'MEDIA_FOLDER.DELETE.NOT_ALL_GRANTED', 'You don''t have permission to delete all selected media inside the selected folder'
                union all
                SELECT 'MEDIA_FOLDER.MOVE.NOT_ALL_GRANTED', 'You don''t have permission to move/update all media inside the selected folder'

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
        /// Down is empty, so rolling back leaves these rows in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
