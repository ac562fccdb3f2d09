/*
 * Adds two mass-update tag strings to the localized string tables and rewords the defaults of two
 * existing strings, all through raw SQL. The first batch must run before nothing else here depends
 * on it, and each batch stands alone.
 */
#nullable disable

using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220905173643_MassRemoveTagsTranslation")]
    public partial class MassRemoveTagsTranslation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Names are inserted only where no row with that Name exists (right join, n.Id null),
            // so rerunning adds no duplicates. The value insert then picks every name with no
            // CustomStringValues row at all, not just the two new ones, and crosses it with every
            // LanguageTemplate, giving one row per template that holds the default text.
            migrationBuilder.Sql(@"
                DECLARE @stringsToAdd TABLE
                (
                    csname nvarchar(255),
                    csvalue nvarchar(max)
                )
                INSERT INTO @stringsToAdd(csname, csvalue)
                SELECT 'MASS.UPDATE.APPEND_TAGS', 'Add Tags'
                UNION ALL
                SELECT 'MASS.UPDATE.REMOVE_TAGS', 'Remove Tags'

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

            // Only values still equal to the old default are replaced, so text someone edited is
            // kept. If the name is absent, @overwriteKey stays null and both updates match no
            // rows.
            migrationBuilder.Sql(@"
                declare @overwriteKey bigint, @defaultValue nvarchar(max), @newVal nvarchar(max);
                SET @newVal = 'Replace Tags';

                select @overwriteKey=Id, @defaultValue=DefaultValue from CustomStringNames where Name='MASS.UPDATE.OVERWRITE_EXISTING_TAGS';
                update CustomStringNames set DefaultValue=@newVal where Id=@overwriteKey;
                update CustomStringValues set Value=@newVal where CustomStringNameId=@overwriteKey and Value=@defaultValue;
                    ");

            // Same pattern as the previous batch, applied to the tag placeholder text.
            migrationBuilder.Sql(@"
                declare @overwriteKey bigint, @defaultValue nvarchar(max), @newVal nvarchar(max);
                SET @newVal = 'Enter Tag Name';

                select @overwriteKey=Id, @defaultValue=DefaultValue from CustomStringNames where Name='TAGS.PLACEHOLDER';
                update CustomStringNames set DefaultValue=@newVal where Id=@overwriteKey;
                update CustomStringValues set Value=@newVal where CustomStringNameId=@overwriteKey and Value=@defaultValue;
                    ");
        }

        /// <summary>
        /// Rolling back makes no changes, so the added strings and new defaults remain.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
