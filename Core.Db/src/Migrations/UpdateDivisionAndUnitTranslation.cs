/*
 * Entity Framework Core migration that runs raw SQL against the CustomStringNames and
 * CustomStringValues tables: it rewords one unit error message and adds two new error strings,
 * then seeds their per-language values from their defaults.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [global::Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(TrackerContext))]
    [global::Microsoft.EntityFrameworkCore.Migrations.Migration("20220929133948_UpdateDivisionAndUnitTranslation")]
    public partial class UpdateDivisionAndUnitTranslation : Migration
    {
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			migrationBuilder.Sql(@"
			DECLARE @Id bigint, @oldValue nvarchar(max), @key nvarchar(max), @newValue nvarchar(max);
			set @key= 'UNIT.ERROR.NEW_COMMANDER_IS_DIVISION_COMMANDER';
			set @newValue= 'Unable to assign Unit Commander, user is already a Commander in `{0}` Division';

			select @Id=id, @oldValue=DefaultValue from CustomStringNames where Name=@key;
			update CustomStringNames set DefaultValue = @newValue where id=@id;
			update CustomStringValues set Value = @newValue where CustomStringNameId=@id and Value=@oldValue
			GO
			");

			// Names are inserted only when missing (right join with n.Id null); then every name
			// lacking any value gets one row per language template, copying its default.
			migrationBuilder.Sql(@"
            DECLARE @stringsToAdd TABLE(csname nvarchar(255), csvalue nvarchar(max))

                INSERT INTO @stringsToAdd(csname, csvalue)
                    SELECT 'DIVISION.ERROR.NEW_COMMANDER_IS_DIVISION_COMMANDER', 'Unable to assign Division Commander, user is already a Commander in `{0}` Division'
						UNION ALL
					SELECT 'UNIT.ERROR.CODE_EXISTS', 'Unit with the code {0} already exists in division'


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

		/// <summary>
		/// Empty, so rolling back keeps the reworded and added strings.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
			
		}
	}
}
