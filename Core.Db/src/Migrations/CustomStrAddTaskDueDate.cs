/*
 * EF Core migration that seeds three custom strings and gives each of them a value row for every
 * language template, all in one T-SQL batch.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Core.Db.Migrations
{
	[DbContext(typeof(TrackerContext))]
	[Migration("20211018190155_CustomStrAddTaskDueDate")]
	public partial class CustomStrAddTaskDueDate : Migration
	{
		/// <summary>
		/// Names are inserted only when no row with that Name exists, so reruns skip them. The
		/// second insert covers any name, not only these three, that has no value rows at all,
		/// adding one per language template from its default value.
		/// </summary>
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// Passing false keeps the batch inside the migration transaction.
			migrationBuilder.Sql(@"
				 DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'TASK.LOG.DUE.DATE', 'Task Due Date was changed from ""{0}"" to ""{1}""'
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'TASK_DUE_DATE', 'Due Date'
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'TASK.TOOLTIP.DUE_DATE', 'Select a Task Due Date' 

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

		/// <summary>
		/// Rolling back leaves the seeded strings and values in place.
		/// </summary>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
