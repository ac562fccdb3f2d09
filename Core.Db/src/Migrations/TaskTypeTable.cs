/*
 * Replaces the int TaskType column on Tsks, TaskTemplates, TaskSubTypes and
 * OrganizationTaskDeliveryOptions with a TaskTypeId foreign key to a new TaskTypes table, and adds
 * a TaskTypeOrganizations table. Up depends on its step order. First, TaskTemplates and
 * OrganizationTaskDeliveryOptions rows are copied to temp tables and deleted. Then columns, tables
 * and keys are swapped, TaskTypes is seeded with ids 1 to 5, and the saved rows are written back
 * with their old int as the new key. Tsks and TaskSubTypes keep their rows: their new column
 * starts nullable, is filled in, and is then made non-null with its foreign key rebuilt. Up also
 * seeds UI strings, while Down rebuilds the int columns with 0 in every row.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
#nullable disable

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20230329131236_TaskTypeTable")]
public partial class TaskTypeTable : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {

        // Both tables are emptied so that their non-null TaskTypeId columns, added further down
        // with default 0, can get foreign keys to the empty TaskTypes table. A leftover row
        // holding 0 would make adding those constraints fail, since no TaskTypes row has Id 0. The
        // # tables belong to the connection's session, so the restore batch further down can still
        // read them while the migration keeps the same connection.
        migrationBuilder.Sql(@"
				CREATE TABLE #TempTaskTemplates (
                [Id] [bigint] ,
                [OrganizationId] [bigint] NOT NULL,
                [TaskType] [int] NOT NULL,
                [Title] [nvarchar](max) NULL,
                [Message] [nvarchar](max) NULL,
                [DueDate] [int] NULL,
                [TaskSubTypeId] [bigint] NULL)
                
                insert into #TempTaskTemplates
                Select ID,OrganizationId,TaskType,Title,[Message],DueDate, TaskSubTypeId from dbo.TaskTemplates
                Print 'Back Up TaskTemplate'
                
                Delete from dbo.TaskTemplates 
                Print 'Deleting TaskTemplates' 

                Create Table #OrganizationTaskDeliveryOptions(
                [Id] [bigint] ,
                	[TaskDeliveryOption] [int] ,
                	[OrganizationId] [bigint] ,
                	[TaskType] [int] ,
                )                 
                insert into #OrganizationTaskDeliveryOptions
                Select [Id],[TaskDeliveryOption],[OrganizationId],[TaskType] from dbo.OrganizationTaskDeliveryOptions 
                
                delete from dbo.OrganizationTaskDeliveryOptions
 
            ");


        // The old int columns are dropped only after the backup above has copied the two values
        // that are needed later.
        migrationBuilder.DropColumn(
            name: "TaskType",
            table: "Tsks");

        migrationBuilder.DropColumn(
            name: "TaskType",
            table: "TaskTemplates");

        migrationBuilder.DropColumn(
            name: "TaskType",
            table: "TaskSubTypes");

        migrationBuilder.DropColumn(
            name: "TaskType",
            table: "OrganizationTaskDeliveryOptions");

        // Nullable, so existing tasks get null here, which the foreign key added below accepts;
        // the column is filled in and made non-null later.
        migrationBuilder.AddColumn<long>(
            name: "TaskTypeId",
            table: "Tsks",
            type: "bigint",
            nullable: true);

        // Non-null with default 0 is only workable because this table was emptied above; restored
        // rows supply a real id.
        migrationBuilder.AddColumn<long>(
            name: "TaskTypeId",
            table: "TaskTemplates",
            type: "bigint",
            nullable: false,
            defaultValue: 0L);

        migrationBuilder.AddColumn<long>(
            name: "TaskTypeId",
            table: "TaskSubTypes",
            type: "bigint",
            nullable: true);

        migrationBuilder.AddColumn<long>(
            name: "TaskTypeId",
            table: "OrganizationTaskDeliveryOptions",
            type: "bigint",
            nullable: false,
            defaultValue: 0L);

        // Identity starts at 1, but the seed batch below turns IDENTITY_INSERT on so ids 1 to 5
        // are set explicitly and line up with the old int values.
        migrationBuilder.CreateTable(
            name: "TaskTypes",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                Name = table.Column<string>(type: "nvarchar(max)", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_TaskTypes", x => x.Id);
            });

        // This table has no key and no foreign keys, so the database itself does not reject
        // duplicate pairs or ids that match no row.
        migrationBuilder.CreateTable(
            name: "TaskTypeOrganizations",
            columns: table => new
            {
                OrganizationId = table.Column<long>(type: "bigint", nullable: false),
                TaskTypeId = table.Column<long>(type: "bigint", nullable: false)
            },
            constraints: table =>
            {
            });

        // Each new TaskTypeId column gets its own index, and TaskTypeOrganizations is indexed by
        // OrganizationId.
        migrationBuilder.CreateIndex(
            name: "IX_Tsks_TaskTypeId",
            table: "Tsks",
            column: "TaskTypeId");

        migrationBuilder.CreateIndex(
            name: "IX_TaskTemplates_TaskTypeId",
            table: "TaskTemplates",
            column: "TaskTypeId");

        migrationBuilder.CreateIndex(
            name: "IX_TaskSubTypes_TaskTypeId",
            table: "TaskSubTypes",
            column: "TaskTypeId");

        migrationBuilder.CreateIndex(
            name: "IX_OrganizationTaskDeliveryOptions_TaskTypeId",
            table: "OrganizationTaskDeliveryOptions",
            column: "TaskTypeId");

        migrationBuilder.CreateIndex(
            name: "IX_TaskTypeOrganizations_OrganizationId",
            table: "TaskTypeOrganizations",
            column: "OrganizationId");
        // Cascade means deleting a TaskTypes row also deletes the delivery options that point to
        // it; templates get the same rule below.
        migrationBuilder.AddForeignKey(
            name: "FK_OrganizationTaskDeliveryOptions_TaskTypes_TaskTypeId",
            table: "OrganizationTaskDeliveryOptions",
            column: "TaskTypeId",
            principalTable: "TaskTypes",
            principalColumn: "Id",
            onDelete: ReferentialAction.Cascade);

        // Added with no delete action while the column is still nullable; it is dropped and
        // recreated with cascade once the column becomes non-null.
        migrationBuilder.AddForeignKey(
            name: "FK_TaskSubTypes_TaskTypes_TaskTypeId",
            table: "TaskSubTypes",
            column: "TaskTypeId",
            principalTable: "TaskTypes",
            principalColumn: "Id");

        migrationBuilder.AddForeignKey(
            name: "FK_TaskTemplates_TaskTypes_TaskTypeId",
            table: "TaskTemplates",
            column: "TaskTypeId",
            principalTable: "TaskTypes",
            principalColumn: "Id",
            onDelete: ReferentialAction.Cascade);

        migrationBuilder.AddForeignKey(
            name: "FK_Tsks_TaskTypes_TaskTypeId",
            table: "Tsks",
            column: "TaskTypeId",
            principalTable: "TaskTypes",
            principalColumn: "Id");

        // Each insert first checks whether its id already exists and skips it if so, so no seed
        // row is written twice. With IDENTITY_INSERT on, the row given id 2 gets exactly 2, so old
        // TaskType value 2 maps to it when the backed-up rows are restored.
        migrationBuilder.Sql(@"
               	SET IDENTITY_INSERT [dbo].[TaskTypes] ON 
                GO
                INSERT [dbo].[TaskTypes] ([Id], [Name]) 
                Select 1, N'General' where NOT Exists (Select 1 FROM Dbo.TaskTypes where id = 1)
                GO
                INSERT [dbo].[TaskTypes] ([Id], [Name]) 
                Select 2, N'ErrorCorrection' where NOT Exists (Select 1 FROM Dbo.TaskTypes where id = 2)
                GO
                INSERT [dbo].[TaskTypes] ([Id], [Name]) 
                Select 3, N'TransferRequest' where NOT Exists (Select 1 FROM Dbo.TaskTypes where id = 3)
                GO
                INSERT [dbo].[TaskTypes] ([Id], [Name]) 
                Select 4, N'AutoDisposotionAuth' where NOT Exists (Select 1 FROM Dbo.TaskTypes where id = 4)
                GO
                INSERT [dbo].[TaskTypes] ([Id], [Name]) 
                Select 5, N'PastDueDate' where NOT Exists (Select 1 FROM Dbo.TaskTypes where id = 5)
                GO                     
                SET IDENTITY_INSERT [dbo].[TaskTypes] OFF
                GO
            ");

        // Subtypes are matched by name. A name that appears twice in this list, such as 'Other',
        // ends with the value from its last update, here 2. Subtypes whose name is in none of
        // these lines are set to type 1.
        migrationBuilder.Sql(@" 
            update dbo.TaskSubTypes set TaskTypeId = 1 where [Name] = 'Packaging and Labeling'
            update dbo.TaskSubTypes set TaskTypeId = 1 where [Name] = 'Documentation'
            update dbo.TaskSubTypes set TaskTypeId = 1 where [Name] = 'Courtesy Reminder'
            update dbo.TaskSubTypes set TaskTypeId = 1 where [Name] = 'Other'
            update dbo.TaskSubTypes set TaskTypeId = 2 where [Name] = 'Lab'
            update dbo.TaskSubTypes set TaskTypeId = 2 where [Name] = 'Court'
            update dbo.TaskSubTypes set TaskTypeId = 2 where [Name] = 'Other'
            update dbo.TaskSubTypes set TaskTypeId = 1 where TaskTypeId is null

            update dbo.Tsks set TaskTypeId = 1, TaskSubTypeId = null

            ");

        // Must run after the seed, because the restored TaskTypeId values come straight from the
        // old int column and must match TaskTypes ids. For example, a template saved with TaskType
        // 3 is written back with TaskTypeId 3. IDENTITY_INSERT keeps each row's original Id, so
        // references by Id still resolve. Each temp table is dropped once its rows are back.
        migrationBuilder.Sql(@" 
                SET IDENTITY_INSERT TaskTemplates ON
                INSERT INTO TaskTemplates (ID,OrganizationId,TaskTypeId,Title,[Message],DueDate,TaskSubTypeId)
                Select ID,OrganizationId,TaskType,Title,[Message],DueDate,TaskSubTypeId from #TempTaskTemplates
                SET IDENTITY_INSERT TaskTemplates OFF	
                
                DROP table #TempTaskTemplates

                SET IDENTITY_INSERT OrganizationTaskDeliveryOptions ON
                INSERT INTO OrganizationTaskDeliveryOptions ([Id],[TaskDeliveryOption],[OrganizationId],[TaskTypeID])
                Select [Id],[TaskDeliveryOption],[OrganizationId],[TaskType] from #OrganizationTaskDeliveryOptions
                SET IDENTITY_INSERT OrganizationTaskDeliveryOptions OFF	

                Drop table #OrganizationTaskDeliveryOptions
            ");

        // Only names not yet in CustomStringNames are collected, and the right join with n.Id null
        // then inserts just those. The second insert joins values to names and pairs each name
        // with every LanguageTemplates row. Any name with no value at all, whether new or older,
        // gets its DefaultValue once per template. For example, 6 new names and 3 templates give
        // 18 rows. A name that has a value in even one language gets none.
        migrationBuilder.Sql(@" 
            DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
		            IF NOT EXISTS (select * from dbo.CustomStringNames where [Name] = 'TASK_TYPE.ADD.MODAL_HEADING')
		            		BEGIN
		            		INSERT INTO @stringsToAdd(csname, csvalue)
		            		SELECT  'TASK_TYPE.ADD.MODAL_HEADING', 'Add Task Type'
		            END

		            IF NOT EXISTS (select * from dbo.CustomStringNames where [Name] = 'TASK_TYPE.EDIT.MODAL_HEADING')
		            		BEGIN
		            		INSERT INTO @stringsToAdd(csname, csvalue)
		            		SELECT  'TASK_TYPE.EDIT.MODAL_HEADING', 'Edit Task Type'
		            END


		            IF NOT EXISTS (select * from dbo.CustomStringNames where [Name] = 'GENERAL.TASKTYPE')
		            		BEGIN
		            		INSERT INTO @stringsToAdd(csname, csvalue)
		            		SELECT  'GENERAL.TASKTYPE', 'Task Type'
		            END
		            
		            IF NOT EXISTS (select * from dbo.CustomStringNames where [Name] = 'GENERAL.TASK_TYPES')
		            		BEGIN
		            		INSERT INTO @stringsToAdd(csname, csvalue)
		            		SELECT  'GENERAL.TASK_TYPES', 'Task Types'
		            END


		            IF NOT EXISTS (select * from dbo.CustomStringNames where [Name] = 'TSK.ERROR.TASK_TYPE_EXISTS')
		            		BEGIN
		            		INSERT INTO @stringsToAdd(csname, csvalue)
		            		SELECT  'TSK.ERROR.TASK_TYPE_EXISTS', 'Task type already exists'
		            END
		            
		            IF NOT EXISTS (select * from dbo.CustomStringNames where [Name] = 'NAV.TASK_TYPES')
		            		BEGIN
		            		INSERT INTO @stringsToAdd(csname, csvalue)
		            		SELECT  'NAV.TASK_TYPES', 'Task Type'
		            END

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

        // SQL Server will not alter a column while a foreign key depends on it, so both
        // constraints are removed before the null-to-non-null changes and added again after them.
        migrationBuilder.DropForeignKey("FK_TaskSubTypes_TaskTypes_TaskTypeId", "TaskSubTypes");
        migrationBuilder.DropForeignKey("FK_Tsks_TaskTypes_TaskTypeId", "Tsks");

        // Every task was given TaskTypeId 1 above, so no null remains to block this change.
        migrationBuilder.AlterColumn<long>(
            name: "TaskTypeId",
            table: "Tsks",
            type: "bigint",
            nullable: false,
            defaultValue: 0L,
            oldClrType: typeof(long),
            oldType: "bigint",
            oldNullable: true);

        // The null-to-non-null change requires every subtype to have a TaskTypeId, which the
        // updates above give.
        migrationBuilder.AlterColumn<long>(
            name: "TaskTypeId",
            table: "TaskSubTypes",
            type: "bigint",
            nullable: false,
            defaultValue: 0L,
            oldClrType: typeof(long),
            oldType: "bigint",
            oldNullable: true);

        // Recreated with cascade, so deleting a TaskTypes row now also deletes its subtypes.
        migrationBuilder.AddForeignKey(
            name: "FK_TaskSubTypes_TaskTypes_TaskTypeId",
            table: "TaskSubTypes",
            column: "TaskTypeId",
            principalTable: "TaskTypes",
            principalColumn: "Id",
            onDelete: ReferentialAction.Cascade);

        // With cascade, deleting a TaskTypes row also deletes every task that refers to it.
        migrationBuilder.AddForeignKey(
            name: "FK_Tsks_TaskTypes_TaskTypeId",
            table: "Tsks",
            column: "TaskTypeId",
            principalTable: "TaskTypes",
            principalColumn: "Id",
            onDelete: ReferentialAction.Cascade);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // The constraints are dropped so the columns can return to nullable, matching the state
        // before Up made them non-null.
        migrationBuilder.DropForeignKey("FK_TaskSubTypes_TaskTypes_TaskTypeId", "TaskSubTypes");
        migrationBuilder.DropForeignKey("FK_Tsks_TaskTypes_TaskTypeId", "Tsks");

        // Values already in the column stay as they are; only the null rule changes.
        migrationBuilder.AlterColumn<long>(
            name: "TaskTypeId",
            table: "Tsks",
            type: "bigint",
            nullable: true,
            oldClrType: typeof(long),
            oldType: "bigint");

        migrationBuilder.AlterColumn<long>(
            name: "TaskTypeId",
            table: "TaskSubTypes",
            type: "bigint",
            nullable: true,
            oldClrType: typeof(long),
            oldType: "bigint");

        // Restored without a delete action, as Up first created them.
        migrationBuilder.AddForeignKey(
            name: "FK_TaskSubTypes_TaskTypes_TaskTypeId",
            table: "TaskSubTypes",
            column: "TaskTypeId",
            principalTable: "TaskTypes",
            principalColumn: "Id");

        migrationBuilder.AddForeignKey(
            name: "FK_Tsks_TaskTypes_TaskTypeId",
            table: "Tsks",
            column: "TaskTypeId",
            principalTable: "TaskTypes",
            principalColumn: "Id");

        // Every constraint to TaskTypes must go before that table can be dropped below.
        migrationBuilder.DropForeignKey(
            name: "FK_OrganizationTaskDeliveryOptions_TaskTypes_TaskTypeId",
            table: "OrganizationTaskDeliveryOptions");

        migrationBuilder.DropForeignKey(
            name: "FK_TaskSubTypes_TaskTypes_TaskTypeId",
            table: "TaskSubTypes");

        migrationBuilder.DropForeignKey(
            name: "FK_TaskTemplates_TaskTypes_TaskTypeId",
            table: "TaskTemplates");

        migrationBuilder.DropForeignKey(
            name: "FK_Tsks_TaskTypes_TaskTypeId",
            table: "Tsks");

        // Dropping these tables discards the seeded task types and any organization links; nothing
        // is copied back.
        migrationBuilder.DropTable(
            name: "TaskTypeOrganizations");

        migrationBuilder.DropTable(
            name: "TaskTypes");

        // Each index is removed before its column, since SQL Server will not drop a column that an
        // index still uses.
        migrationBuilder.DropIndex(
            name: "IX_Tsks_TaskTypeId",
            table: "Tsks");

        migrationBuilder.DropIndex(
            name: "IX_TaskTemplates_TaskTypeId",
            table: "TaskTemplates");

        migrationBuilder.DropIndex(
            name: "IX_TaskSubTypes_TaskTypeId",
            table: "TaskSubTypes");

        migrationBuilder.DropIndex(
            name: "IX_OrganizationTaskDeliveryOptions_TaskTypeId",
            table: "OrganizationTaskDeliveryOptions");

        // The TaskTypeId values are lost here; the int columns added next start at 0 in every
        // existing row rather than the earlier type numbers.
        migrationBuilder.DropColumn(
            name: "TaskTypeId",
            table: "Tsks");

        migrationBuilder.DropColumn(
            name: "TaskTypeId",
            table: "TaskTemplates");

        migrationBuilder.DropColumn(
            name: "TaskTypeId",
            table: "TaskSubTypes");

        migrationBuilder.DropColumn(
            name: "TaskTypeId",
            table: "OrganizationTaskDeliveryOptions");

        // Non-null with default 0, so rows already present get 0.
        migrationBuilder.AddColumn<int>(
            name: "TaskType",
            table: "Tsks",
            type: "int",
            nullable: false,
            defaultValue: 0);

        // Gets the same default 0 as the other restored columns; no row keeps its earlier value.
        migrationBuilder.AddColumn<int>(
            name: "TaskType",
            table: "TaskTemplates",
            type: "int",
            nullable: false,
            defaultValue: 0);

        // The old subtype-to-type mapping is not rebuilt here, so every subtype reads 0.
        migrationBuilder.AddColumn<int>(
            name: "TaskType",
            table: "TaskSubTypes",
            type: "int",
            nullable: false,
            defaultValue: 0);

        // Delivery options also come back with 0 rather than their former type number.
        migrationBuilder.AddColumn<int>(
            name: "TaskType",
            table: "OrganizationTaskDeliveryOptions",
            type: "int",
            nullable: false,
            defaultValue: 0);
    }
}
