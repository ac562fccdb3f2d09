/*
 * Seeds one default message string for a missing task type into the custom string tables, adding
 * only the rows that are not already there.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;


#nullable disable

namespace Core.Db.Migrations;


[DbContext (typeof(TrackerContext))]
[Migration ("20230427130931_Add-TaskType-Translation")]
#pragma warning disable CA1711 // Identifiers should not have incorrect suffix
public partial class AddTaskTypeTranslation: Migration
#pragma warning restore CA1711 // Identifiers should not have incorrect suffix
{
	protected override void Up (MigrationBuilder migrationBuilder)
	{
		// The first insert keeps only names absent from CustomStringNames, so a rerun adds no
		// duplicate. The second insert takes every name that has no value row yet, not just the
		// new one, and gives it one row per language template, using its default text.
		migrationBuilder.Sql (@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'TASK_TYPE_NOT_FOUND', 'Task Type Not found in the system. Please contact system admin to add Task Type.'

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
	/// Left empty, so rolling back keeps the seeded rows.
	/// </summary>
	protected override void Down (MigrationBuilder migrationBuilder)
	{
	}
}
