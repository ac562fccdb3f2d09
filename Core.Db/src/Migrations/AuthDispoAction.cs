/*
 * Adds an Entity Framework Core migration that creates a table of disposition authorization
 * actions and seeds it with three named actions, each flagged for whether it requires approval. Up
 * creates the table before seeding it, and Down removes both.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230204060603_AuthDispoAction")]
    public partial class AuthDispoAction : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id is a SQL Server identity starting at 1 and stepping by 1, so seeded rows get
            // their ids from the database.
            migrationBuilder.CreateTable(
                name: "DispositionAuthorizationActions",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    RequiresApproval = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DispositionAuthorizationActions", x => x.Id);
                });

            // The INSERTs give no column list, so the identity column is skipped and each value
            // pair maps to Name and RequiresApproval in order. The 'true' and 'false' strings
            // convert to bit 1 and 0. Each IF NOT EXISTS check stops a name from being inserted
            // twice.
            migrationBuilder.Sql(
			@"
			        IF NOT EXISTS (Select * from dbo.DispositionAuthorizationActions where [Name] = 'Approve for Disposition')
                    BEGIN
                       INSERT INTO DBO.DispositionAuthorizationActions	
                                   SELECT  'Approve for Disposition', 'true'
                    END
                    
                    IF NOT EXISTS (Select * from dbo.DispositionAuthorizationActions where [Name] = 'Timed Disposition Approval')
                    BEGIN
                       INSERT INTO DBO.DispositionAuthorizationActions	
                                   SELECT  'Timed Disposition Approval', 'false'
                    END

                    IF NOT EXISTS (Select * from dbo.DispositionAuthorizationActions where [Name] = 'Retain Until')
                    BEGIN
                       INSERT INTO DBO.DispositionAuthorizationActions	
                                   SELECT  'Retain Until', 'false'
                    END				
			", false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also discards the seeded rows, so rolling back needs no separate
            // delete.
            migrationBuilder.DropTable(
                name: "DispositionAuthorizationActions");
        }
    }
}
