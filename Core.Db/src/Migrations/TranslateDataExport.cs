/*
 * Seeds six data-export UI strings into the translation tables through one raw SQL batch run by
 * Up, while Down makes no change. New names go into CustomStringNames first, and the second insert
 * reads those rows back to create the per-template values, so the two statements must run in this
 * order.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
	/// <summary>
	/// Migration that adds custom string translations
	/// </summary>
	[DbContext(typeof(TrackerContext))]
	[Migration("20220130202038_TranslateDataExport")]
	public partial class TranslateDataExport : Migration
	{
		/// <summary>
		/// Code for going forwards
		/// </summary>
		/// <param name="migrationBuilder">Migration builder object</param>
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// Names are matched by exact text, so any already present are skipped. The value
			// insert covers every name in CustomStringNames with no value row at all, not only
			// these six, and pairs each with every LanguageTemplates row; for example, one new
			// name and three templates give three rows, each holding its DefaultValue.
			migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'NAV.DATA_EXPORT', 'Data Export'
					union all
				SELECT 'DATA_EXPORT.SUBTITLE', 'Export data from your organization here'
					union all
				SELECT 'DATA_EXPORT.DATA_TYPE', 'Data Type'
					union all
				SELECT 'DATA_EXPORT.EXPORT_TYPE', 'Export Type'
					union all
				SELECT 'DATA_EXPORT.EXPORT', 'Export'
					union all
				SELECT 'DATA_EXPORT.FORM_TITLE', 'Please select data and export type'
				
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
		/// Code for going backwards
		/// </summary>
		/// <param name="migrationBuilder">Migration builder object</param>
		protected override void Down(MigrationBuilder migrationBuilder)
		{
		}
	}
}
