using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230314173306_update-wiki-translation")]
    public partial class updatewikitranslation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.Sql(@"
			   DECLARE @stringsToUpdate TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)
 
				INSERT INTO @stringsToUpdate (csname , csvalue)
				SELECT 'NAV.WIKI_SUPPORT_GUIDE', 'Support Guide'
				 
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
				 WHERE v.CustomStringNameId = n.Id;

			",false);

		}

		protected override void Down(MigrationBuilder migrationBuilder)
        {

		}
    }
}
