/*
 * An Entity Framework Core migration that rewrites the default text of two translation keys and of
 * any per-language values still equal to the old default. It then adds one new key if it is absent
 * and creates values for names that have none, one per language template.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20221006143415_DivisionAndUnitMassUpdateTranslation")]
    public partial class DivisionAndUnitMassUpdateTranslation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {

            // update translateion text
            // USERS.LIST.MASS_UPDATE_DIVISION_UNIT
			migrationBuilder.Sql(@"
			DECLARE @Id bigint, @oldValue nvarchar(max), @key nvarchar(max), @newValue nvarchar(max);

			set @key= 'USERS.LIST.MASS_UPDATE_DIVISION_UNIT';
			set @newValue= 'Mass Update User{{length == 1 ? '''':''s''}} Division and Unit';

			select @Id=id, @oldValue=DefaultValue from CustomStringNames where Name=@key;
			update CustomStringNames set DefaultValue = @newValue where id=@id;
			update CustomStringValues set Value = @newValue where CustomStringNameId=@id and Value=@oldValue
			GO
			", suppressTransaction: false);

			// USERS.MASS_UPDATE_DIVISION_UNIT
			migrationBuilder.Sql(@"
			DECLARE @Id bigint, @oldValue nvarchar(max), @key nvarchar(max), @newValue nvarchar(max);

			set @key= 'USERS.MASS_UPDATE_DIVISION_UNIT';
			set @newValue= 'Mass Update User{{length == 1 ? '''':''s''}} Division and Unit';

			select @Id=id, @oldValue=DefaultValue from CustomStringNames where Name=@key;
			update CustomStringNames set DefaultValue = @newValue where id=@id;
			update CustomStringValues set Value = @newValue where CustomStringNameId=@id and Value=@oldValue
			GO
			", suppressTransaction: false);
			
			// add new translation string if necessary

			migrationBuilder.Sql(@"
            DECLARE @stringsToAdd TABLE(csname nvarchar(255), csvalue nvarchar(max))

                INSERT INTO @stringsToAdd(csname, csvalue)
                    SELECT 'USERS.MASS_UPDATE_DIVISION_UNIT.CANNOT_UPDATE_UNIT', 'Cannot Mass Update Unit without updating division because users are from different divisions.'
						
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
			", suppressTransaction: false);
		}

		/// <summary>
		/// Left empty, so reverting this migration keeps the new texts and the added key.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
