/*
 * Seeds display strings and email subject and body templates for the disposition authorization
 * workflow into the CustomStringNames and CustomStringValues tables, as an Entity Framework Core
 * migration. Up runs a single SQL batch that stages the key and default-text pairs in a table
 * variable, adds any key not yet in CustomStringNames, then creates one value row per language
 * template for names that lack values. Down is empty.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230307104724_DispoAuthEmailVerbiage")]
    public partial class DispoAuthEmailVerbiage : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The first insert keeps only staged rows whose right join finds no matching Name
            // (n.Id is null), so keys that already exist are skipped. The second insert cross
            // joins names lacking any value row with LanguageTemplates. With three templates, each
            // new key gets three rows holding its DefaultValue. A name with a value in any
            // template is skipped entirely.
            migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'EMAIL.DISPO_AUTH_ASSIGN_SUPERVISOR.SUBJECT', 'Task Submitted for Supervisor Approval'

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'EMAIL.DISPO_AUTH_ASSIGN_SUPERVISOR.BODY', 'Task item(s) for {0} have been submitted for supervisor approval.'

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'EMAIL.DISPO_AUTH_TASK_APPROVED_DISPOSITION.SUBJECT', 'Task Approved for Disposition'

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'EMAIL.DISPO_AUTH_TASK_APPROVED_DISPOSITION.BODY', 'Task item(s) for {0} have been approved for disposition.'

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'DISPO.AUTH_ACTION', 'Disposition Authorization Action'

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'DISPO.AUTH_ACTION_SECONDARY', 'Disposition Authorization Secondary Action'

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'DISPO.AUTH_ACTION_APPROVE', 'Approve'

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'DISPO.AUTH_ACTION_REJECT', 'Reject'

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'DISPO.AUTH_ACTION_SUBMIT', 'Submit For Disposition'

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'DISPO.AUTH_SUPERVISOR_APPROVE_REJECT_ITEM', 'Action' 

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'DISPO.AUTH_SUBMIT_TO_AUTH_REVIEWERS', 'Submit to Auth Reviewers' 

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'DISPO.AUTH_NOTIFY_OFFICERS', 'Notify Officer(s)' 

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'EMAIL.DISPO_AUTH_NOTIFY_CASE_OFFICER.SUBJECT', 'Task Rejected for Disposition'

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'EMAIL.DISPO_AUTH_NOTIFY_CASE_OFFICER.BODY', 'Task item(s) for {0} have been rejected for disposition.'

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'DISPO.AUTH.CASE.OFFICER.NOTIFY.HEADER', 'Notify Case Officer'

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'DISPO.AUTH.CASE.OFFICER.NOTIFY.NOTES.PLACEHOLDER', 'Add notes for case officer'

				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'DISPO.AUTH.CASE.OFFICER.NOTIFY.TASK.NOTES', 'Notes'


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
        /// Because Down does nothing, reverting this migration leaves the seeded rows in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
