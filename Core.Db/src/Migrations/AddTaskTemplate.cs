/*
 * Creates the TaskTemplates table with its keys and indexes, then seeds default templates for each
 * existing organization and registers the UI strings the template screens use. Up runs in order:
 * the table first, then the indexes, then raw SQL inserts that depend on the table existing. Two
 * of the seed inserts run only if a matching task subtype row is found. Down drops the table,
 * which also removes the seeded templates.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20221124173804_AddTaskTemplate")]
    public partial class AddTaskTemplate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {

            // Id is a SQL Server identity starting at 1 and stepping by 1. TaskSubTypeId, Message,
            // Details and TaskDueDate are nullable, so a template may carry only a type and an
            // organization.
            migrationBuilder.CreateTable(
                name: "TaskTemplates",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    OrganizationId = table.Column<long>(type: "bigint", nullable: false),
                    TaskType = table.Column<int>(type: "int", nullable: false),
                    TaskSubTypeId = table.Column<long>(type: "bigint", nullable: true),
                    Message = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Details = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    TaskDueDate= table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TaskTemplates", x => x.Id);
                    // Cascade delete means removing an organization also removes all of its
                    // templates.
                    table.ForeignKey(
                        name: "FK_TaskTemplates_Organizations_OrganizationId",
                        column: x => x.OrganizationId,
                        principalTable: "Organizations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // No onDelete is given, so this key uses no action, and a subtype still
                    // referenced by a template cannot be deleted.
                    table.ForeignKey(
                        name: "FK_TaskTemplates_TaskSubTypes_TaskSubTypeId",
                        column: x => x.TaskSubTypeId,
                        principalTable: "TaskSubTypes",
                        principalColumn: "Id");
                });

            // Indexes both foreign-key columns so that lookups by organization or by subtype, and
            // the checks made when a parent row is deleted, avoid scanning the table.
            migrationBuilder.CreateIndex(
                name: "IX_TaskTemplates_OrganizationId",
                table: "TaskTemplates",
                column: "OrganizationId");

            migrationBuilder.CreateIndex(
                name: "IX_TaskTemplates_TaskSubTypeId",
                table: "TaskTemplates",
                column: "TaskSubTypeId");

            // Inserts one template with TaskType 3 and no subtype for every organization. With
            // three organizations this adds three rows.
            migrationBuilder.Sql(@"
                INSERT INTO TaskTemplates (OrganizationId, TaskType, Message)
                    SELECT Org.Id,3,'This case is under review for disposition eligibility. Please review the items related to this case and provide authorization and instructions related to disposition or retention of these items.' from Organizations as Org
            ");

            // Looks up the subtype by name and TaskType 1. If no such row exists, @subTypeId stays
            // null and the insert is skipped entirely.
            migrationBuilder.Sql(@"
                DECLARE @subTypeId bigint
                SELECT @subTypeId=id from TaskSubTypes where Name='Packaging and Labeling' and TaskType=1
                IF(@subTypeId IS NOT NULL)
                    BEGIN
                        INSERT INTO TaskTemplates (OrganizationId, TaskType, TaskSubTypeId, Message)
                            SELECT Org.Id,1,@subTypeId,'Packaging, Labeling or Sealing issues exist, related to your recent evidence submission. The items listed below require your attention prior to acceptance by the evidence unit.' from Organizations as Org
                    END
            ");

            // Same pattern for the Documentation subtype. With three organizations and both
            // subtypes present, the two blocks add six rows. If only one subtype is found, they
            // add three.
            migrationBuilder.Sql(@"
                DECLARE @subTypeId bigint
                SELECT @subTypeId=id from TaskSubTypes where Name='Documentation' and TaskType=1

                IF(@subTypeId IS NOT NULL)
                    BEGIN
                        INSERT INTO TaskTemplates (OrganizationId, TaskType, TaskSubTypeId, Message)
                        SELECT Org.Id,1,@subTypeId,'This case requires additional documentation prior to acceptance by the evidence unit. Please review the detailed instructions and correct issues listed.' from Organizations as Org
                    END
            ");

			migrationBuilder.Sql(@"
				INSERT INTO TaskTemplates (OrganizationId, TaskType, Message)
                    SELECT Org.Id,4,'The checked out items are past their expected return date. Please review attached items.' from Organizations as Org
            ");

            // The first insert adds only names not already in CustomStringNames, because the right
            // join leaves n.Id null for new names. The second cross-joins each name that has no
            // values at all with every language template. For example, nine new names and two
            // language templates yield eighteen value rows. A name that already has any value gets
            // none.
            migrationBuilder.Sql(@"
            DECLARE @stringsToAdd TABLE(csname nvarchar(255), csvalue nvarchar(max))

                INSERT INTO @stringsToAdd(csname, csvalue)
                    SELECT 'TASK_TEMPLATE.ERROR.EXISTS', 'Task Template Exist'
                        UNION ALL
                    SELECT 'TASK_TEMPLATE.ERROR.NOT_FOUND', 'Task Template Not Found'
                        UNION ALL
                    SELECT 'TASK_TEMPLATE.TITLE', 'Task Templates'
                        UNION ALL
                    SELECT 'TASK_TEMPLATE.ADD.MODAL_HEADING', 'Add New Task Template'
                        UNION ALL
                    SELECT 'TASK_TEMPLATE.EDIT.MODAL_HEADING', 'Edit Task Template'
                        UNION ALL
                    SELECT 'TASK_TEMPLATE.TASK_DUE_DATE', 'Due Date (number of days)'
                        UNION ALL
                    SELECT 'TASK_TEMPLATE.DELETE_TITLE', 'Delete Task Template'
                        UNION ALL
                    SELECT 'TASK_SUB_TYPE.SELECT.TOOLTIP', 'Select Task Subtype'
                        UNION ALL
                    SELECT 'TASK_TEMPLATE.DELETE_BODY', 'Are you sure you want to delete this Template?'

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

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Only the table is dropped. Rows added to CustomStringNames and CustomStringValues in
            // Up are not touched here.
            migrationBuilder.DropTable(
                name: "TaskTemplates");
        }
    }
}
