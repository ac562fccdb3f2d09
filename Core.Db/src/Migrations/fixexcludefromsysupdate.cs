using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230331183409_fix-exclude-from-sys-update")]
    public partial class fixexcludefromsysupdate : Migration
    {
        /// <summary>
        /// Renames in place, so existing per-user values are kept.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // NB: I incorrectly named a column and need to rename for consistency when using it elsewhere for code clarity
            migrationBuilder.RenameColumn(name: "ExecludeSystemMassUpdate", table: "AspNetUsers", newName: "ExcludeFromAzFunctionUpdate");
        }

        /// <summary>
        /// Reverses Up by restoring the old column name; the old name, misspelling included, must
        /// stay exact or a later rollback past this step breaks.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.RenameColumn(name: "ExcludeFromAzFunctionUpdate", table: "AspNetUsers", newName: "ExecludeSystemMassUpdate");
        }
    }
}
