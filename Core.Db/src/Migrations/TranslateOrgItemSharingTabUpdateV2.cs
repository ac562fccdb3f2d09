/*
 * Entity Framework Core migration that edits localized UI strings with raw SQL. Up first replaces
 * one key's default text, then adds a new key and gives every language template a value for it.
 * Down is empty.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;


#nullable disable

namespace Core.Db.Migrations {
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230110171910_TranslateOrgItemSharingTabUpdateV2")]
    public partial class TranslateOrgItemSharingTabUpdateV2 : Migration {

        #region Migrations
        protected override void Up(MigrationBuilder migrationBuilder) {
			migrationBuilder.Sql(@"
				DECLARE @Id bigint, @oldValue nvarchar(max), @key nvarchar(max), @newValue nvarchar(max);
				set @key= 'ORG_ITEM_SHARING.ALERT_REVOKE';
				set @newValue= 'Are you sure you want to revoke a permission to share items with {{OrganizationName}}?';

				select @Id=id, @oldValue=DefaultValue from CustomStringNames where Name=@key;
				update CustomStringNames set DefaultValue = @newValue where id=@id;
				update CustomStringValues set Value = @newValue where CustomStringNameId=@id and Value=@oldValue
				GO
			");
			// The right join with n.Id null inserts only names not already present, so rerunning
			// adds no duplicates. The second insert takes names that have no values at all and
			// pairs each with every LanguageTemplates row, seeding the default text.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'ORG_ITEM_SHARING.BUTTON_DISABLE_ERROR.MESSAGE', 'Org Item Sharing cannot be disabled because there are requests in Active or Pending status.'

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
        /// Rolling back does not restore the previous default or remove the added name.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder) {
        }
        #endregion
    }
}
