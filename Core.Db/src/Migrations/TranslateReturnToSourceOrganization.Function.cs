/*
 * Registers a migration that installs the SQL Server scalar function
 * dbo.TranslateReturnToSourceOrganization, which cuts the text starting at 'Other info: ' out of a
 * string. Up drops any existing function of that name and recreates it from one script. Down makes
 * no change.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext( typeof( TrackerContext ) )]
    [Migration( "20220809090710_TranslateReturnToSourceOrganization" )]
    public partial class TranslateReturnToSourceOrganization : Migration
    {
        /// <summary>
        /// Dropping before creating lets the migration run whether or not the function already
        /// exists.
        /// </summary>
        protected override void Up( MigrationBuilder migrationBuilder )
        {
            // CREATE FUNCTION must begin its own batch, so the GO line keeps the existence check
            // and DROP apart from it. A null input is returned as null. Otherwise the result is
            // REPLACE of the slice that starts at CHARINDEX of 'Other info: ' and runs for len
            // minus that index. For example, with 'Note Other info: A' (length 18, index 6), the
            // slice is 12 characters long, which is exactly 'Other info: ', so the function
            // returns 'Note A'.
            const string s = @"

IF OBJECT_ID( 'dbo.TranslateReturnToSourceOrganization' ) IS NOT NULL
BEGIN
	DROP FUNCTION dbo.TranslateReturnToSourceOrganization
END

GO
CREATE FUNCTION dbo.TranslateReturnToSourceOrganization
(
	@value nvarchar(max) 
)
RETURNS nvarchar(max) 
AS
BEGIN
    -- Declare the return variable here
    DECLARE @rslt nvarchar(max)			--<-- the translated return value (afrer removal of NVP)

	DECLARE @pt EACHRESULT				--<-- a place to parse out and evaluate the NVP's

	--create primm inbox message
	DECLARE @source_org_msg nvarchar(max) = 'Activity has been received from your / source organization for NCDD ID # : '

	DECLARE @portion nvarchar(30) = 'Other info: '

	--print '@value: ' + isnull( @value, 'null' )

	--make sure the @value is not null
	IF @value IS NULL
		BEGIN
			--print 'null @value was found:' + ISNULL(@value, 'MISSING')
			SET @rslt = @value --<-- cannot process emprty input
		END
	ELSE
		BEGIN
			-- parse out the NVP's
			insert into @pt
			select * from dbo.str2RowsChar
			(
				SUBSTRING
				(
					@value,	
					(
						CHARINDEX( @portion, @value) + LEN(@portion)
					), 
					LEN(@value)
				),
				',',
				0
			)

			--create a string for the found NVP's
			Declare @nvp_list nvarchar(max) = ''

			DECLARE @NvPind as int;
			DECLARE nvp_cursor CURSOR FOR 
				select [ind] from @pt

			-- sort throught given NVP's and kill unecessary ones
			OPEN nvp_cursor
			FETCH NEXT FROM nvp_cursor INTO @NvPind
			WHILE (@@FETCH_STATUS <> -1)
			BEGIN
				IF @NvPind IS NOT NULL
				BEGIN	
					DECLARE @nvp nvarchar(100) = 
						SUBSTRING
						(
							( select col from @pt where ind = @NvPind ),
							0,
							CHARINDEX(',', ( select col from @pt where ind = @NvPind ))
						)

					IF(
						@nvp like 'CallID %' OR
						@nvp like 'EntityType %' OR
						@nvp like 'EntityKey %' OR
						@nvp like 'Submitter %' OR
						@nvp like '%Other Info: N' OR
						@nvp like '%Other Info:'
					)
					BEGIN
						--nvp not needed
					END
					ELSE
					BEGIN
						--a function cannot write to tables, so the source Organization key is not stored here
						--IF ( @nvp like 'JCALL' )
						--BEGIN 
						--	UPDATE Rims.dbo.EpmDocument
						--	SET 
						--		inBoxMsg = (
						--			@source_org_msg +
						--			SUBSTRING( @value, len(@source_org_msg), 5 ) 
						--		)
						--	WHERE NCDD_ID = SUBSTRING( @value, len(@source_org_msg), 5 )
						--END
					END
				END

				FETCH NEXT FROM nvp_cursor INTO @NvPind
			END

			CLOSE nvp_cursor
			DEALLOCATE nvp_cursor

			select @rslt = 
				REPLACE( 
					@value, 
					SUBSTRING
					(
						@value,
						CHARINDEX(@portion, @value),
						ABS(len(@value)-CHARINDEX (@portion, @value))
					),
					'' 
				)
		END

	--print '@rslt: ' + isnull( @rslt, 'null' )

    -- Return the result of the function
    RETURN @rslt

END

";
            // The whole script goes through a single Sql call. The SQL Server provider for EF Core
            // splits the script into batches at GO lines.
            migrationBuilder.Sql( s );

        }

        /// <summary>
        /// Left empty, so rolling back this migration leaves the function in the database.
        /// </summary>
        protected override void Down( MigrationBuilder migrationBuilder )
        {
        }
    }
}
