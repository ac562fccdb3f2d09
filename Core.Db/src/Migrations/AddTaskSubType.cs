/*
 * Adds task sub types to the schema and seeds the data that goes with them. Up adds two columns to
 * Tsks, creates the TaskSubTypes table and the TaskSubTypeOrganizations link table, and wires up
 * the indexes and foreign key. It then runs three SQL batches. The first seeds default sub types
 * and links them to organizations. The second registers display strings and their per-language
 * values. The third rewrites one tooltip string. Down removes the schema objects in dependency
 * order but leaves the seeded data and strings behind.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20221031151808_AddTaskSubType")]
    public partial class AddTaskSubType : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing tasks stay valid with no sub type assigned.
            migrationBuilder.AddColumn<long>(
                name: "TaskSubTypeId",
                table: "Tsks",
                type: "bigint",
                nullable: true);

            // Existing rows get 0, which matches neither TaskType value (1 or 2) used by the
            // seeded sub types below.
            migrationBuilder.AddColumn<int>(
                name: "TaskType",
                table: "Tsks",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // TaskType here groups each sub type under one task type value, so a sub type can be
            // offered only for tasks of that type.
            migrationBuilder.CreateTable(
                name: "TaskSubTypes",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    TaskType = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Id is an identity column, so the seed batch below inserts names and types
                    // only.
                    table.PrimaryKey("PK_TaskSubTypes", x => x.Id);
                });

            // The constraints lambda is empty, so neither column is declared as a key or foreign
            // key here; only Organization_Id gets an index below.
            migrationBuilder.CreateTable(
                name: "TaskSubTypeOrganizations",
                columns: table => new
                {
                    Organization_Id = table.Column<long>(type: "bigint", nullable: false),
                    TaskSubType_Id = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                });

            // This index also backs the foreign key created further down.
            migrationBuilder.CreateIndex(
                name: "IX_Tsks_TaskSubTypeId",
                table: "Tsks",
                column: "TaskSubTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_TaskSubTypeOrganizations_Organization_Id",
                table: "TaskSubTypeOrganizations",
                column: "Organization_Id");

            // No delete behaviour is given, so deleting a referenced sub type is left to the
            // provider default.
            migrationBuilder.AddForeignKey(
                name: "FK_Tsks_TaskSubTypes_TaskSubTypeId",
                table: "Tsks",
                column: "TaskSubTypeId",
                principalTable: "TaskSubTypes",
                principalColumn: "Id");

            // The guard on one seeded name keeps a rerun from inserting duplicates. The second
            // insert cross joins sub types with organizations: the seven seeded rows and, say,
            // three organizations give 21 links. Organizations created later are not covered by
            // this batch.
            migrationBuilder.Sql(@"
                IF NOT EXISTS (select * FROM TaskSubTypes WHERE Name = 'Packaging and Labeling')
                BEGIN
                    --Default Sub Types
                    INSERT INTO TaskSubTypes (Name, TaskType) VALUES
                        ('Packaging and Labeling', 1), ('Documentation', 1), ('Courtesy Reminder', 1), ('Other', 1),
                        ('Lab', 2), ('Court', 2), ('Other',2);

                    --Add all default sub types to all organizations on the system
                    INSERT INTO TaskSubTypeOrganizations (Organization_Id, TaskSubType_Id) select o.Id,t.Id from TaskSubTypes as t, Organizations as o;
                END
                ");

            // The 18 name/value pairs are staged in a table variable. The right join with the
            // null-Id check inserts only names that are not already present. The second insert
            // pairs every name that has no value row at all, not only these 18, with every
            // language template, using DefaultValue as the value. The doubled quotes in the
            // verbatim string reach SQL as single double quotes around the {0} and {1}
            // placeholders.
            migrationBuilder.Sql(@"
             IF NOT EXISTS (select * FROM CustomStringNames WHERE Name = 'NAV.TSK_SETTINGS')
             BEGIN

            DECLARE @stringsToAdd TABLE(csname nvarchar(255), csvalue nvarchar(max))

                INSERT INTO @stringsToAdd(csname, csvalue)
                    SELECT 'NAV.TSK_SETTINGS', 'Tasks Settings'
                        UNION ALL
                    SELECT 'TASKS.SETTINGS.TASK_TYPES', 'System Task Sub Types'
                        UNION ALL
                    SELECT 'TASK.TASK_TYPE', 'Task Type'
                        UNION ALL
                    SELECT 'TASK.TASK_SUB_TYPE', 'Sub Type'
                        UNION ALL
                    SELECT 'TASK_SUB_TYPE.TITLE', 'Task Sub Types'
                        UNION ALL
                    SELECT 'TASK_SUB_TYPE.EDIT.MODAL_HEADING', 'Edit Task Sub Type'
                        UNION ALL
                    SELECT 'TASK_SUB_TYPE.ADD.MODAL_HEADING', 'Add Task Sub Type'
                        UNION ALL
                    SELECT 'TASK_TYPE.LEGACY', 'Legacy'
                        UNION ALL
                    SELECT 'TASK_TYPE.ERROR_CORRECTION', 'Error Correction'
                        UNION ALL
                    SELECT 'TASK_TYPE.TRANSFER_REQUEST', 'Transfer Request'
                        UNION ALL
                    SELECT 'TASK_TYPE.AUTO_DISPOSITION_AUTH', 'Auto Disposition Auth'
                        UNION ALL
                    SELECT 'TASK_TYPE.PAST_DUE_DATE', 'Past Due Date'
                        UNION ALL
                    SELECT 'TASK_SUB_TYPE.ALL','All'
                        UNION ALL
                    SELECT 'TASK_SUB_TYPE.NO_TASK_SUB_TYPE','Not set'
                        UNION ALL
                    SELECT 'TASK_TYPE.SELECT.TOOLTIP','Select Task Type'
                        UNION ALL
                    SELECT 'TASK_TYPE.ALL','All'
                        UNION ALL
                    SELECT 'TASK.LOG.TASK_TYPE', 'Task Type was changed from ""{0}"" to ""{1}""'
                        UNION ALL
                    SELECT 'TASK.LOG.TASK_SUB_TYPE', 'Task Sub Type was changed from ""{0}"" to ""{1}""'

						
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

            // Only values still equal to the old default are replaced, so customized translations
            // survive. If the name is missing, @id stays null and both updates match no rows.
            migrationBuilder.Sql(@"
                declare @old nvarchar(max), @id bigint, @new nvarchar(max);
                select @old=DefaultValue,@id=Id from CustomStringNames where name='TASK.TOOLTIP.CREATOR.CAN.EDIT';
                set @new = 'Can be edited only by the Task creator ';
                update CustomStringNames set DefaultValue=@new where Id=@id;
                update CustomStringValues set Value=@new where CustomStringNameId=@id and Value=@old;
            ");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key must go first, because TaskSubTypes cannot be dropped while Tsks
            // references it.
            migrationBuilder.DropForeignKey(
                name: "FK_Tsks_TaskSubTypes_TaskSubTypeId",
                table: "Tsks");

            // The link table is dropped, and its seeded rows are lost with it.
            migrationBuilder.DropTable(
                name: "TaskSubTypeOrganizations");

            // The seeded sub types are lost along with the table.
            migrationBuilder.DropTable(
                name: "TaskSubTypes");

            // The index on TaskSubTypeId has to be removed before that column can be dropped.
            migrationBuilder.DropIndex(
                name: "IX_Tsks_TaskSubTypeId",
                table: "Tsks");

            // The added strings remain after rollback.
            migrationBuilder.DropColumn(
                name: "TaskSubTypeId",
                table: "Tsks");

            // Any task type values set after the migration are lost.
            migrationBuilder.DropColumn(
                name: "TaskType",
                table: "Tsks");
        }
    }
}
