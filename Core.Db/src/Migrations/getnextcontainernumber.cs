/*
 * An EF Core migration that drops and recreates a SQL Server stored procedure. The procedure
 * returns an organization's current NextContainerNumber through an output parameter and increments
 * the stored value in the same UPDATE.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(TrackerContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20210608165036_get-next-container-number")]
    public partial class getnextcontainernumber : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping any existing procedure first lets the CREATE below succeed on reruns.
            migrationBuilder.Sql(@"

                IF OBJECT_ID('GetNextContainerNumber', 'p') IS NOT NULL
                DROP PROCEDURE GetNextContainerNumber; ");

            // CREATE PROCEDURE must start its own batch, so it runs inside EXEC. With
            // NextContainerNumber 5, the output receives 5 and the row becomes 6. An unmatched
            // orgId leaves the output NULL.
            migrationBuilder.Sql(@"

                EXEC('CREATE PROCEDURE GetNextContainerNumber
                    @orgId INT, 
                    @nextContainerNumber INT OUTPUT

                AS

                    UPDATE 
	                    [Organizations]
                    SET 
	                    @nextContainerNumber = [NextContainerNumber],
	                    [NextContainerNumber] = [NextContainerNumber] + 1
                    FROM 
	                    [Organizations]
                    WHERE 
	                    [Id] = @orgId;')
            ");
        }

        /// <summary>
        /// Rolling back leaves the procedure in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
