/*
 * Seeds lookup data in SQL Server when the migration is applied. Up first adds nine disposition
 * authorization status names, skipping any that already exist, so a rerun adds no duplicates. It
 * then registers the DISPO_AUTH_STATUS custom string and gives it a value for each language
 * template.
 */
using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20230117111231_DispoAuthSeedandCustomString")]
public partial class DispoAuthSeedandCustomString : Migration
{
    /// <summary>
    /// The two Sql calls run in order. Each one skips rows that are already present, so applying
    /// this to a database that was partly seeded is harmless.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The inserts give no column list, so each SELECT pair fills the table's columns in their
        // declared order: the name, then 'true' for the second column. Changing the column order
        // or count of DispositionAuthorizationStatus would break these statements.
        migrationBuilder.Sql(@"
				IF NOT EXISTS (Select * from dbo.DispositionAuthorizationStatus where [Name] = 'Unreviewed')
				BEGIN
				   INSERT INTO DBO.DispositionAuthorizationStatus	
                   SELECT  'Unreviewed', 'true'
				END

				IF NOT EXISTS (Select * from dbo.DispositionAuthorizationStatus where [Name] = 'Disposed')
				BEGIN
				   INSERT INTO DBO.DispositionAuthorizationStatus	
                   SELECT  'Disposed', 'true'
				END
				IF NOT EXISTS (Select * from dbo.DispositionAuthorizationStatus where [Name] = 'Under Review')
				BEGIN
				   INSERT INTO DBO.DispositionAuthorizationStatus	
                   SELECT  'Under Review', 'true'
				END
				IF NOT EXISTS (Select * from dbo.DispositionAuthorizationStatus where [Name] = 'Hold')
				BEGIN
				   INSERT INTO DBO.DispositionAuthorizationStatus	
                   SELECT  'Hold', 'true'
				END
				IF NOT EXISTS (Select * from dbo.DispositionAuthorizationStatus where [Name] = 'Indefinite Retention')
				BEGIN
				   INSERT INTO DBO.DispositionAuthorizationStatus	
                   SELECT  'Indefinite Retention', 'true'
				END
				IF NOT EXISTS (Select * from dbo.DispositionAuthorizationStatus where [Name] = 'Follow Up Review')
				BEGIN
				   INSERT INTO DBO.DispositionAuthorizationStatus	
                   SELECT  'Follow Up Review', 'true'
				END
				IF NOT EXISTS (Select * from dbo.DispositionAuthorizationStatus where [Name] = 'Approved for Disposition')
				BEGIN
				   INSERT INTO DBO.DispositionAuthorizationStatus	
                   SELECT  'Approved for Disposition', 'true'
				END

				IF NOT EXISTS (Select * from dbo.DispositionAuthorizationStatus where [Name] = 'Pending Approval')
				BEGIN
				   INSERT INTO DBO.DispositionAuthorizationStatus	
                   SELECT  'Pending Approval', 'true'
				END
				IF NOT EXISTS (Select * from dbo.DispositionAuthorizationStatus where [Name] = 'Pending Dispositions')
				BEGIN
				   INSERT INTO DBO.DispositionAuthorizationStatus	
                   SELECT  'Pending Dispositions', 'true'
				END

			");

        // For every CustomStringNames row with no CustomStringValues row at all, the second insert
        // adds one value per LanguageTemplates row, using DefaultValue. With 3 templates,
        // DISPO_AUTH_STATUS gets 3 rows. With no templates, it gets none. Names that already have
        // a value are skipped entirely.
        migrationBuilder.Sql(@"
				 DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
			IF NOT EXISTS (select * from dbo.CustomStringNames where [Name] = 'DISPO_AUTH_STATUS')
				BEGIN
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'DISPO_AUTH_STATUS', 'Disposition Authorization Status'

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
				END
			");
    }

    /// <summary>
    /// Down is empty, so rolling back leaves the seeded statuses and custom strings in place.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
    }
}
