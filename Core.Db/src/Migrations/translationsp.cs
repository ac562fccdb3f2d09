/*
 * Adds a SQL Server stored procedure, first dropping any existing copy, that registers a custom
 * string name with its default text and then gives names lacking values a row per language
 * template. Down is empty, so rolling back leaves the procedure in place.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230427132612_translation-sp")]
    public partial class translationsp : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping first lets the CREATE below succeed when the procedure already exists; the
            // 'p' type limits the check to procedures.
            migrationBuilder.Sql(@"

                IF OBJECT_ID('dbo.AddTranslation', 'p') IS NOT NULL
                DROP PROCEDURE dbo.AddTranslation; ");

            // CREATE PROCEDURE must start its own batch, hence the EXEC wrapper. The name is
            // inserted only when no row has it. The second insert covers every name, not just
            // @translateFrom: a name with no value rows at all gets one row per language template,
            // holding its default value. A name with values in some languages is skipped.
            migrationBuilder.Sql(@"

				EXEC('CREATE PROCEDURE [dbo].[AddTranslation] 
                @translateFrom VARCHAR (200), 
                @translateTo VARCHAR (8000)

                AS

				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT @translateFrom, @translateTo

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
					WHERE v.Id is null;')
            
            ");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}
