/*
 * Adds a required OrganizationId column to MediaEmailCollections and seeds three custom strings,
 * each with one value per language template. Down drops the column but leaves the seeded strings
 * in place.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220204160040_UpdateMediaEmailCollection")]
    public partial class UpdateMediaEmailCollection : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows need a value because the column is non-nullable, so they all get 0.
            migrationBuilder.AddColumn<long>(
                name: "OrganizationId",
                table: "MediaEmailCollections",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);

			// The first insert right-joins the new names to CustomStringNames and keeps only those
			// with no match, so names that already exist are skipped. The second insert
			// cross-joins every name that has no value rows at all with every LanguageTemplate,
			// copying DefaultValue. For example, 3 new names and 2 templates give 6 rows. A name
			// that has a value in any language gets nothing. Passing false keeps the SQL inside
			// the migration's transaction.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'USERS.IP_ADDRESS', 'User''s IP address'
					union all
				SELECT  'MEDIA.EXPIRYDATETIME', 'Expiry Date and Time'
					union all
				SELECT  'MEDIA_EMAIL_VERIFY.BODY', '<h1>EMAIL VERIFICATION CODE</h1>
                                                                            You have been granted verification code to download media files from {0}.
                                                                            <br>Code: 
                                                                            <ul>{1}</ul>  
                                                                            <br>  
                                                                            <br>  Thanks,  
                                                                            <br>  
                                                                            <br>  
                                                                            The SAFE team!'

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
			", false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Only the column is removed. The CustomStringNames and CustomStringValues rows added
            // in Up stay.
            migrationBuilder.DropColumn(
                name: "OrganizationId",
                table: "MediaEmailCollections");
        }
    }
}
