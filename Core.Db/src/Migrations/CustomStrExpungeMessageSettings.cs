/*
 * Adds one custom string name with its default text, then fills in values per language template,
 * all through raw SQL. The name is staged in a table variable and inserted only when no row with
 * that name exists. The second insert covers every name that has no value rows at all, not just
 * the new one, and writes its default text once for each language template.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Core.Db;

namespace Core.Db.Migrations
{
    /// <summary>
    /// Adds a custom string for the Person Expunge Message
    /// </summary>
    [DbContext(typeof(TrackerContext))]
    [Migration("20220111200155_CustomStrExpungeMessageSettings")]
    public partial class CustomStrExpungeMessageSettings : Migration
    {
        /// <summary>
        /// Adds the expunge message string and its values for every language template
        /// </summary>
        /// <param name="migrationBuilder"></param>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both inserts use a right join plus an IS NULL filter to skip existing rows. A name
            // already present is matched and left alone. A name with no value rows gets one row
            // per template, so three templates yield three rows. A name with a value for any
            // template gets nothing, even for templates it lacks.
            migrationBuilder.Sql(
                @"
				   DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'PERSON.EXPUNGE.COPY.PERSON', 'The selected person belongs to multiple cases. The Person associated with {{personName}} will be removed from this case. An expunged record will be created.'
				 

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
			"
            );
        }

        /// <summary>
        /// Left empty, so rolling back leaves the added name and value rows in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
