/*
 * Entity Framework migration that rewrites one stored message so it refers to media instead of
 * notes, changing both its default text and any per-language values that still hold the old
 * wording.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220622193331_FixIfOwnerTranslation")]
    public partial class FixIfOwnerTranslation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
        // The name's Id is fetched first. Only values still equal to the old note wording are
        // replaced, so differently edited text is kept. If no row has that name, @id stays NULL
        // and neither update matches anything.
        migrationBuilder.Sql(@"
                declare @id int;
                select @id=Id from  CustomStringNames where Name = 'MEDIA.NO_UPDATE_PERMISSIONS_FOR_ALL'

                update CustomStringNames set DefaultValue='You do not have permissions to update all selected media' where Id=@id;
                update CustomStringValues set Value = 'You do not have permissions to update all selected media' where CustomStringNameId=@id and Value='You do not have permissions to update all selected note(s)';
");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
