/*
 * Adds a nullable LoginLink text column to OrgSamlSettings and seeds a SAML.LOGIN_LINK custom
 * string whose default is "Login link"; Down removes only the column.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20220617170055_SAMLLoginLink")]
    public partial class SAMLLoginLink : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows need no value. The SQL that follows inserts the name only
            // when no row with that name exists. It then adds one value per language template,
            // using the name's default, for each name that has no value rows at all.
            migrationBuilder.AddColumn<string>(
                name: "LoginLink",
                table: "OrgSamlSettings",
                type: "nvarchar(max)",
                nullable: true);

			//Add strings
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)

				SELECT  'SAML.LOGIN_LINK', 'Login link'
				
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
			");
		}
		
		        
				/// <inheritdoc />
		protected override void Down(MigrationBuilder migrationBuilder)
		{
			// The seeded CustomStringNames and CustomStringValues rows are left in place.
			migrationBuilder.DropColumn(
				name: "LoginLink",
				table: "OrgSamlSettings");
		}
	}
}
