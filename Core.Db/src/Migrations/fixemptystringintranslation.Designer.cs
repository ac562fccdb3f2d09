using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230602144855_fix-empty-string-in-translation")]
    public partial class fixemptystringintranslation : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.Sql(@"DECLARE @stringsToUpdate TABLE
                     (
                       csname nvarchar(255),
                       csvalue nvarchar(max)
                     )

                INSERT INTO @stringsToUpdate(csname, csvalue)

                SELECT 'AZURE.REQUESTS.RESULTS', 'Azure Function Results'


                UPDATE CustomStringNames

                   SET Name = s.csname,
                       DefaultValue = s.csvalue

                  FROM CustomStringNames AS n

                 INNER JOIN @stringsToUpdate as s

                    ON n.Name = s.csname

                 WHERE n.Name = s.csname;

            UPDATE CustomStringValues

                   SET value = n.DefaultValue

                  FROM CustomStringValues AS v

                 INNER JOIN CustomStringNames AS n
                    ON v.CustomStringNameId = n.Id

                 INNER JOIN @stringsToUpdate AS s
                    ON n.Name = s.csname

                 WHERE v.CustomStringNameId = n.Id;");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
