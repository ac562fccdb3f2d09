/*
 * Entity Framework Core migration that links workflows and tasks to task templates. Up adds
 * nullable TaskTemplateId columns to Workflows and Tsks, an EmailUser flag on TaskTemplates,
 * non-unique indexes and foreign keys to TaskTemplates.Id, then runs the AddTranslation procedure
 * for two keys. Down reverses the schema changes but leaves the translations in place.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20230815153607_TaskTemplates")]
    public partial class TaskTemplates : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
			// Add Reference Column to Workflows and Tasks
			migrationBuilder.AddColumn<long>("TaskTemplateId", "Workflows", nullable: true);
			// Nullable, so existing rows need no template value.
			migrationBuilder.AddColumn<long>("TaskTemplateId", "Tsks", nullable: true);

			// Email User Preference Flag/Bool
			migrationBuilder.AddColumn<bool>("EmailUser", "TaskTemplates", defaultValue: false);

			// Reference Index
			migrationBuilder.CreateIndex("IX_Workflows_TaskTemplateId", "Workflows", "TaskTemplateId", unique: false);
			// Non-unique, since many workflows or tasks may share one template.
			migrationBuilder.CreateIndex("IX_Tsks_TaskTemplateId", "Tsks", "TaskTemplateId", unique: false);
			// Keys come after the columns they constrain.
			migrationBuilder.AddForeignKey("FK_Tsks_TaskTemplates_TaskTemplateId", "Tsks", "TaskTemplateId", "TaskTemplates", principalColumn: "Id");
			migrationBuilder.AddForeignKey("FK_Workflows_TaskTemplates_TaskTemplateId", "Workflows", "TaskTemplateId", "TaskTemplates", principalColumn: "Id");

			// Adding translations
			migrationBuilder.Sql(@"		    
                EXEC AddTranslation 'ITEM.CLEAR', 'Clear'
                GO
                EXEC AddTranslation 'TASK_TEMPLATE.NAME', 'Task Template'
                GO
			", false);
		}

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Foreign keys go first because they depend on the columns dropped below.
            migrationBuilder.DropForeignKey("FK_Tsks_TaskTemplates_TaskTemplateId", "Tsks");
            migrationBuilder.DropForeignKey("FK_Workflows_TaskTemplates_TaskTemplateId", "Workflows");
            migrationBuilder.DropIndex("IX_Workflows_TaskTemplateId", "Workflows");
            migrationBuilder.DropIndex("IX_Tsks_TaskTemplateId", "Tsks");
            migrationBuilder.DropColumn("TaskTemplateId", "Workflows");
            migrationBuilder.DropColumn("TaskTemplateId", "Tsks");
            // EmailUser has no index or key, so it can go last.
            migrationBuilder.DropColumn("EmailUser", "TaskTemplates");
        }
    }
}
