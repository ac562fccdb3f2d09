/*
 * Reworks the Workflows table so a workflow can carry several actions at once: the single integer
 * Action column becomes four boolean flags, and existing rows keep their email or SMS choice. It
 * also adds an optional UserId link to AspNetUsers and seeds two localized strings for the task
 * action. Down removes the flags and the user link and restores Action.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211018204219_WorkflowMultiActions")]
    public partial class WorkflowMultiActions : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<bool>(
                name: "ActionEmail",
                table: "Workflows",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "ActionSms",
                table: "Workflows",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "ActionTags",
                table: "Workflows",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "ActionTask",
                table: "Workflows",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // The update runs before Action is dropped, because the column it reads is gone
            // afterwards; Action 0 sets ActionEmail and Action 1 sets ActionSms, and any other
            // value leaves all four flags false. EXEC compiles the statements only when they run,
            // so the new columns already exist by then.
            migrationBuilder.Sql(@"
                EXEC('update Workflows set ActionEmail = 1 where Action = 0;
                update Workflows set ActionSms = 1 where Action = 1;') ");

            migrationBuilder.DropColumn(
                name: "Action",
                table: "Workflows");

            migrationBuilder.AddColumn<long>(
                name: "UserId",
                table: "Workflows",
                type: "bigint",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_Workflows_UserId",
                table: "Workflows",
                column: "UserId");

            // Restrict means deleting a user still referenced by a workflow fails instead of
            // cascading or nulling UserId.
            migrationBuilder.AddForeignKey(
                name: "FK_Workflows_AspNetUsers_UserId",
                table: "Workflows",
                column: "UserId",
                principalTable: "AspNetUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // The right join with n.Id null inserts only names not yet present, so rerunning adds
            // no duplicates. The second insert pairs every name that has no value row at all with
            // every LanguageTemplates row: two new names and three templates give six rows. A name
            // with a value in any template is skipped entirely.
            migrationBuilder.Sql(@"DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT  'WORKFLOW.ACTION_TASKS', 'Create new Task'
                    union all
                SELECT 'WORKFLOW.ACTION_TASKS.TASK_ASSIGNED_BY','After Saving all new Tasks created from this workflow will be assigned by you'
					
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
            // The foreign key and index go first, since UserId cannot be dropped while they
            // reference it.
            migrationBuilder.DropForeignKey(
                name: "FK_Workflows_AspNetUsers_UserId",
                table: "Workflows");

            migrationBuilder.DropIndex(
                name: "IX_Workflows_UserId",
                table: "Workflows");

            migrationBuilder.DropColumn(
                name: "ActionEmail",
                table: "Workflows");

            migrationBuilder.DropColumn(
                name: "ActionSms",
                table: "Workflows");

            migrationBuilder.DropColumn(
                name: "ActionTags",
                table: "Workflows");

            migrationBuilder.DropColumn(
                name: "ActionTask",
                table: "Workflows");

            migrationBuilder.DropColumn(
                name: "UserId",
                table: "Workflows");

            // Action comes back as 0 on every row whatever the flags held, because nothing copies
            // the flags back.
            migrationBuilder.AddColumn<int>(
                name: "Action",
                table: "Workflows",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }
    }
}
