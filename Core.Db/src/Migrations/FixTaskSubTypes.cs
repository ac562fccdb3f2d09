/*
 * Repoints task subtypes to the correct task types and rebuilds the 'Other' task templates using
 * raw SQL in an EF Core migration. Up runs two batches in order: the first moves subtype rows from
 * type ids 1 and 2 to the types named 'Error Correction' and 'Transfer Request', and the second
 * replaces the 'Other' templates. Down is empty, so rolling back leaves the data as it is.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CS8632
namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230426202613_Fix-TaskSubTypes")]
    public partial class FixTaskSubTypes : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // When a type name is not found, its variable stays NULL, and the matching UPDATE sets
            // TaskTypeId to NULL on rows that held 1 or 2.
            migrationBuilder.Sql(@" 
                DECLARE @errorTaskTypeId AS INT
                DECLARE @transferTaskTypeId AS INT

                IF EXISTS (SELECT Id FROM TaskTypes WHERE Name LIKE 'Error Correction')
                BEGIN
                    SET @errorTaskTypeId = (SELECT TOP 1 Id FROM TaskTypes WHERE Name LIKE 'Error Correction')
                END
                IF EXISTS (SELECT Id FROM TaskTypes WHERE Name LIKE 'Transfer Request')
                BEGIN
                    SET @transferTaskTypeId = (SELECT TOP 1 Id FROM TaskTypes WHERE Name LIKE 'Transfer Request')
                END

                UPDATE TaskSubTypes Set TaskTypeId = @errorTaskTypeId WHERE TaskTypeId = 1
                UPDATE TaskSubTypes Set TaskTypeId = @transferTaskTypeId WHERE TaskTypeId = 2");

            // The DELETE runs before the INSERT, so each organization ends up with exactly one
            // 'Other' template that has no subtype, an empty title and message, and a DueDate of
            // 0.
            migrationBuilder.Sql(@" 
                DECLARE @otherTaskTypeId AS INT 
                
                SET @otherTasktypeId = (SELECT Top 1 Id From TaskTypes Where Name Like 'Other')

                DELETE FROM TaskTemplates Where TaskTypeId = @otherTaskTypeId

                INSERT Into TaskTemplates (TaskSubTypeId, Title, Message, DueDate, TaskTypeId, OrganizationId)
                SELECT null, '','', 0,  @otherTaskTypeId, o.Id FROM Organizations AS o");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
