/*
 * Seeds one message string through raw SQL: the name is inserted only when it is missing, then
 * names that still have no values get one row per language template, holding the default text.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20221212172001_TranslateForbidDisposalForSharedItems")]
	public partial class TranslateForbidDisposalForSharedItems : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The right join with the WHERE on a null n.Id keeps only names not yet present, so
			// rerunning this adds no duplicate name row.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'TRANSACTION.SHARED_ITEM_CAN_NOT_DISPOSED.MESSAGE', 'Shared Item can not be disposed.'
				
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
		/// Empty, so rolling back keeps the inserted rows.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
