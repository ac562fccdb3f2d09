/*
 * Entity Framework Core migration that recreates the stored procedure IsAnyAncestorOfParent. The
 * procedure gathers every ancestor of @parentId in LocationHierarchy into a temporary table. It
 * matches those rows against the ids that StringToBigints returns for @idsString. It sets
 * @anyAncestors to 1 on any match, else 0.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20210412204128_IsAnyAncestorOfParent-update")]
	public partial class IsAnyAncestorOfParentupdate : Migration
    {
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The drop runs as its own batch, so the create below works whether or not the
			// procedure already exists.
			migrationBuilder.Sql(@"

                IF OBJECT_ID('dbo.IsAnyAncestorOfParent', 'p') IS NOT NULL
                DROP PROCEDURE dbo.IsAnyAncestorOfParent; ");

			// CREATE PROCEDURE must start a batch, hence EXEC with doubled quotes. IsDescendantOf
			// is true for a node itself, so @parentId counts. Example: ancestors 1,3,9 and parsed
			// ids 3,7 give 1.
			migrationBuilder.Sql(@"

            EXEC('CREATE PROCEDURE [dbo].[IsAnyAncestorOfParent] 
                @idsString VARCHAR (8000), 
                @delimiter VARCHAR (50), 
                @parentId BIGINT,
                @anyAncestors INT OUTPUT

                AS

                IF OBJECT_ID(N''tempdb..#ancestors'', N''U'') IS NOT NULL
                DROP TABLE #ancestors;

                -- FIND all ancestor ids of newParent location and place them into temporary table
                SELECT t1.Id into #ancestors
                FROM
                    (
                        SELECT
                            *
                        FROM

                            LocationHierarchy

                        WHERE

                            Id = @parentId
                    ) t2,
                LocationHierarchy t1
                WHERE

                    t2.Hierarchy.IsDescendantOf(t1.Hierarchy) = 1



                DECLARE @ancestor bigint

                SELECT

                    @ancestor = Ids.Item
                FROM
                    [dbo].[StringToBigints](@idsString, @delimiter) Ids

                    JOIN #ancestors A
                 ON(Ids.Item = A.Id)

                IF @ancestor IS NULL

                    BEGIN
                        SET @anyAncestors = 0

                    END
                ELSE

                    BEGIN
                        SET @anyAncestors = 1

                    END
            ')");
		}

		/// <summary>
		/// Down is empty, so rolling back leaves the procedure in place.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
        {
		}
    }
}
