/*
 * Entity Framework Core migration that renames four task types to spaced display names and then
 * makes sure an 'Other' task type exists and is linked to every organization; it only changes
 * data, not schema.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230425181611_Fix-Task-Type-Names")]
    public partial class FixTaskTypeNames : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            
            // The patterns have no wildcards, so each update only touches rows holding that exact
            // old name, and running it again matches nothing.
            migrationBuilder.Sql($@" 
            update dbo.TaskTypes set Name = 'Error Correction' where [Name] Like 'ErrorCorrection'
            update dbo.TaskTypes set Name = 'Transfer Request' where [Name] Like 'TransferRequest'
            update dbo.TaskTypes set Name = 'Auto Disposition Authorization' where [Name] Like 'AutoDisposotionAuth'
            update dbo.TaskTypes set Name = 'Item Past Expected Return Date' where [Name] Like 'PastDueDate'
            ");

            // After finding or inserting 'Other' (TOP 1 picks one row if duplicates exist), its
            // links are deleted and then inserted again, leaving exactly one link per
            // organization.
            migrationBuilder.Sql($@" 
                DECLARE @taskTypeId AS INT

                IF EXISTS (SELECT Id FROM TaskTypes WHERE Name LIKE 'Other')
                BEGIN
                    SET @taskTypeId = (SELECT TOP 1 Id FROM TaskTypes WHERE Name LIKE 'Other')
                END
                ELSE
                BEGIN
                    INSERT INTO TaskTypes (Name)
	                Values ('Other') 

	                SET @taskTypeId = (SELECT TOP 1 Id From TaskTypes WHERE Name Like 'Other')
                END


				DELETE FROM 
					TaskTypeOrganizations 
				WHERE
					TaskTypeId = @taskTypeId
				
				INSERT INTO TaskTypeOrganizations (TaskTypeId, OrganizationId)
				SELECT @taskTypeId, o.Id FROM Organizations AS o
                            ");
        }

        /// <summary>
        /// Down is empty, so rolling back keeps the renamed and inserted rows.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}
