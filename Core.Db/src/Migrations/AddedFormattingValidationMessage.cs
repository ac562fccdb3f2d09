/*
 * Adds a nullable FormattingValidationMessage text column to both CaseNumberConfigurations and
 * CaseNumberOfficeConfigurations, then seeds two custom string names and their per-language values
 * with raw SQL. Down drops only the two columns, so the seeded string rows stay in place.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211130072450_AddedFormattingValidationMessage")]
    public partial class AddedFormattingValidationMessage : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
          // Nullable, so existing rows need no default value when the column is added.
          migrationBuilder.AddColumn<string>(
            name: "FormattingValidationMessage",
            table: "CaseNumberConfigurations",
            type: "nvarchar(max)",
            nullable: true);

          migrationBuilder.AddColumn<string>(
            name: "FormattingValidationMessage",
            table: "CaseNumberOfficeConfigurations",
            type: "nvarchar(max)",
            nullable: true);

          // The first insert adds a name only when no CustomStringNames row has it yet, so
          // rerunning the script adds no duplicates. The second insert works on every name, not
          // just the two new ones. It cross-joins names that have no value rows at all with every
          // LanguageTemplate and inserts the name's DefaultValue for each. A name that already has
          // a value for any template is skipped entirely.
          migrationBuilder.Sql(@"
              DECLARE @stringsToAdd TABLE
              (
                csname nvarchar(255),
                csvalue nvarchar(max)
              )
              INSERT INTO @stringsToAdd(csname, csvalue)
              SELECT 'ORGS.SETTINGS.CASE_NUMBER_FORMATTING_VALIDATION_MESSAGE', 'Formatting Validation Message'
                union all
              SELECT 'ORGS.SETTINGS.CASE_NUMBER_FORMATTING_PATTERN', 'Formatting Pattern'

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

        protected override void Down(MigrationBuilder migrationBuilder)
        {
          // Dropping the columns discards any messages stored in them.
          migrationBuilder.DropColumn(
            name: "FormattingValidationMessage",
            table: "CaseNumberConfigurations");

          migrationBuilder.DropColumn(
            name: "FormattingValidationMessage",
            table: "CaseNumberOfficeConfigurations");
        }
    }
}
