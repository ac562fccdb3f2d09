/*
 * An EF Core migration that replaces the SQL Server stored procedure DeleteOrgSql, which removes
 * one organization's rows from many tables. Up drops any existing procedure and recreates it with
 * a step that deletes TskForms rows tied to the organization's Tsks. Down drops and recreates it
 * the same way, but without that TskForms step. Each direction runs two SQL batches in order: the
 * guarded drop, then the create.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220124173155_AlterDeleteOrgSql-SP")]
    public partial class AlterDeleteOrgSqlSP : Migration
    {
        /// <summary>
        /// Deletes rows that join to a Media, Tsks or Offices row before those parent rows are
        /// removed, because once the parents are gone the joins would match nothing.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Used only in the drop statement; the create script spells the name out, so both must
            // be changed together.
            string sprocName = "DeleteOrgSql";

            // OBJECT_ID with type 'P' makes the drop a no-op when no procedure of that name
            // exists, so the migration runs on a fresh database too.
            migrationBuilder.Sql($@"
                IF OBJECT_ID('dbo.{sprocName}', 'P') IS NOT NULL
                    DROP PROC dbo.{sprocName}
                ");

            // CREATE PROCEDURE must start its own batch, so it is wrapped in EXEC; any single
            // quote added to the body must be doubled to stay inside the EXEC string.
            migrationBuilder.Sql(@"
                EXEC('CREATE PROCEDURE [dbo].[DeleteOrgSql] 
	                -- Add the parameters for the stored procedure here
	                @orgId BIGINT
                AS
                
	                -- SET NOCOUNT ON added to prevent extra result sets from
	                -- interfering with SELECT statements.
	                SET NOCOUNT ON;

	                DELETE mc FROM MediumCoCs mc
	                JOIN Media m on m.Id = mc.MediumId
	                WHERE m.OrganizationId = @orgId AND (m.MediaType = 0 OR m.MediaType = 2) --case, people

	                DELETE FROM Media WHERE OrganizationId = @orgId AND (MediaType=0 OR MediaType = 2 OR MediaType = 3)-- case, people, unassigned
	
	                DELETE FROM ErrorLogs WHERE OrganizationId = @orgId
	                DELETE FROM ImportedCases WHERE OrganizationId = @orgId
	                DELETE FROM ImportedPersons WHERE OrganizationId = @orgId
	                DELETE FROM ImportedItems WHERE OrganizationId = @orgId
	                DELETE FROM ImportedUsers WHERE OrganizationId = @orgId

					DELETE ta FROM TaskAttachments ta
					JOIN Tsks t on t.Id = ta.TaskId
					WHERE OrganizationId = @orgId

					DELETE nt FROM NoteTasks nt
					JOIN Tsks t on t.Id = nt.TskId
					WHERE OrganizationId = @orgId

					Delete tf From TskForms tf
					JOIN Tsks t on t.id = tf.TskId
					WHERE OrganizationId = @orgId

					DELETE FROM Tsks WHERE OrganizationId = @orgId

	                DELETE cp FROM CasePersons cp
	                JOIN Offices o on o.Id = cp.OfficeId
	                WHERE o.OrganizationId = @orgId

	                DELETE FROM OrganizationsHistory WHERE Id = @orgId
	                DELETE FROM OfficesHistory WHERE OrganizationId = @orgId 
				')");
        }

        /// <summary>
        /// Restores the procedure body without the TskForms delete, keeping the same
        /// drop-then-create order.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Must match the name written in the create script below.
            string sprocName = "DeleteOrgSql";

            // Same guarded drop as in Up, so Down also works when the procedure is absent.
            migrationBuilder.Sql($@"
                IF OBJECT_ID('dbo.{sprocName}', 'P') IS NOT NULL
                    DROP PROC dbo.{sprocName}
                ");

            // Same EXEC wrapping and quoting rule as in Up.
            migrationBuilder.Sql(@"
                EXEC('CREATE PROCEDURE [dbo].[DeleteOrgSql] 
	                -- Add the parameters for the stored procedure here
	                @orgId BIGINT
                AS
                
	                -- SET NOCOUNT ON added to prevent extra result sets from
	                -- interfering with SELECT statements.
	                SET NOCOUNT ON;

	                DELETE mc FROM MediumCoCs mc
	                JOIN Media m on m.Id = mc.MediumId
	                WHERE m.OrganizationId = @orgId AND (m.MediaType = 0 OR m.MediaType = 2) --case, people

	                DELETE FROM Media WHERE OrganizationId = @orgId AND (MediaType=0 OR MediaType = 2 OR MediaType = 3)-- case, people, unassigned
	
	                DELETE FROM ErrorLogs WHERE OrganizationId = @orgId
	                DELETE FROM ImportedCases WHERE OrganizationId = @orgId
	                DELETE FROM ImportedPersons WHERE OrganizationId = @orgId
	                DELETE FROM ImportedItems WHERE OrganizationId = @orgId
	                DELETE FROM ImportedUsers WHERE OrganizationId = @orgId

					DELETE ta FROM TaskAttachments ta
					JOIN Tsks t on t.Id = ta.TaskId
					WHERE OrganizationId = @orgId

					DELETE nt FROM NoteTasks nt
					JOIN Tsks t on t.Id = nt.TskId
					WHERE OrganizationId = @orgId

					DELETE FROM Tsks WHERE OrganizationId = @orgId

	                DELETE cp FROM CasePersons cp
	                JOIN Offices o on o.Id = cp.OfficeId
	                WHERE o.OrganizationId = @orgId

	                DELETE FROM OrganizationsHistory WHERE Id = @orgId
	                DELETE FROM OfficesHistory WHERE OrganizationId = @orgId 
				')");
        }
    }
}
