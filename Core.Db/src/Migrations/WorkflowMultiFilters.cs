/*
 * An Entity Framework Core migration that moves each workflow's single record-selection filter out
 * of the Workflows table into a new WorkflowFilters table, where a workflow can own many filter
 * rows. Up builds the table, copies existing filters into it, renames two field-name values in
 * both tables, drops the old Workflows columns and seeds two custom strings for each language
 * template. Down drops the table and re-adds the four columns empty, without copying any filter
 * rows back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211025212510_WorkflowMultiFilters")]
    public partial class WorkflowMultiFilters : Migration
    {
        /// <summary>
        /// The steps run in order, and the copy script must come before the DropColumn calls,
        /// because it reads the very Workflows columns they remove.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each filter row takes the four columns it replaces on Workflows plus an identity Id
            // starting at 1 and a WorkflowId pointing to its owner.
            migrationBuilder.CreateTable(
                name: "WorkflowFilters",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    WorkflowId = table.Column<long>(type: "bigint", nullable: false),
                    RecordSelectionFilter = table.Column<int>(type: "int", nullable: false),
                    RecordSelectionFilterFieldName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RecordSelectionFilterMatchingOperation = table.Column<int>(type: "int", nullable: true),
                    RecordSelectionFilterValue = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WorkflowFilters", x => x.Id);
                    // With cascade, deleting a workflow also deletes all of its filter rows, so no
                    // filter is left without an owner.
                    table.ForeignKey(
                        name: "FK_WorkflowFilters_Workflows_WorkflowId",
                        column: x => x.WorkflowId,
                        principalTable: "Workflows",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The copy below gives each workflow whose RecordSelectionFilter is not 0 one filter
            // row, with WorkflowId set to that workflow's Id; workflows with 0 get none, so 0 is
            // treated as having no filter. The rename scripts after it change only exact matches
            // of the two officer field names.
            migrationBuilder.CreateIndex(
                name: "IX_WorkflowFilters_WorkflowId",
                table: "WorkflowFilters",
                column: "WorkflowId");

            // Move Work
            migrationBuilder.Sql($@"
                EXEC('INSERT INTO 
		                WorkflowFilters 
		                (
			                WorkflowId,
			                RecordSelectionFilter,
			                RecordSelectionFilterFieldName,
			                RecordSelectionFilterMatchingOperation,
			                RecordSelectionFilterValue
		                )
                SELECT 
		                Id,
		                RecordSelectionFilter,
		                RecordSelectionFilterFieldName,
		                RecordSelectionFilterMatchingOperation,
		                RecordSelectionFilterValue 
                FROM 
		                Workflows 
                WHERE 
		                RecordSelectionFilter != 0; ') ");

            // Update Field Names in Filters
            migrationBuilder.Sql(@"
                UPDATE
                    WorkflowFilters
                SET
                    RecordSelectionFilterFieldName = N'Case Officer(s)'
                WHERE
                    RecordSelectionFilterFieldName = N'Case Officer';
               
                UPDATE
                    WorkflowFilters
                SET
                    RecordSelectionFilterFieldName = N'Primary Case Officer(s)'
                WHERE
                    RecordSelectionFilterFieldName = N'Primary Case Officer';
                ");

            // Update Field Names in WEs
            migrationBuilder.Sql(@"
                UPDATE
                    Workflows
                SET
                    ExecutionEditedFieldName = N'Case Officer(s)'
                WHERE
                    ExecutionEditedFieldName = N'Case Officer';

                UPDATE
                    Workflows
                SET
                    ExecutionEditedFieldName = N'Primary Case Officer(s)'
                WHERE
                    ExecutionEditedFieldName = N'Primary Case Officer';
            ");

            // These four drops remove the source of the copied data, so Down cannot rebuild it.
            migrationBuilder.DropColumn(
                name: "RecordSelectionFilter",
                table: "Workflows");

            migrationBuilder.DropColumn(
                name: "RecordSelectionFilterFieldName",
                table: "Workflows");

            migrationBuilder.DropColumn(
                name: "RecordSelectionFilterMatchingOperation",
                table: "Workflows");

            migrationBuilder.DropColumn(
                name: "RecordSelectionFilterValue",
                table: "Workflows");
            
            // The first insert adds only names not yet in CustomStringNames, because the right
            // join leaves n.Id null just for missing names. The second insert gives every name
            // that has no value row at all one value per language template, set to its
            // DefaultValue. For example, with 3 templates the two new names get 6 rows. Names that
            // already have a value in any template are skipped.
            migrationBuilder.Sql(@"
				DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'WORKFLOW.FILTER_CRITERIA_TITLE', 'Filter No.'
					union all
				SELECT 'WORKFLOW.FILTER_ADD_CRITERIA', 'Add Filter Criteira'
				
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
        /// Down undoes Up's schema changes in reverse order, but the renamed field names and the
        /// seeded strings stay as they are.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "WorkflowFilters");

            // A non-null column added to a table that already has rows needs a default, so every
            // workflow comes back with 0, meaning no filter.
            migrationBuilder.AddColumn<int>(
                name: "RecordSelectionFilter",
                table: "Workflows",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // The other three columns come back nullable and hold null for every existing
            // workflow.
            migrationBuilder.AddColumn<string>(
                name: "RecordSelectionFilterFieldName",
                table: "Workflows",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "RecordSelectionFilterMatchingOperation",
                table: "Workflows",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "RecordSelectionFilterValue",
                table: "Workflows",
                type: "nvarchar(max)",
                nullable: true);
        }
    }
}
