/*
 * Adds a non-nullable per-organization boolean flag column and seeds the display strings for it.
 * Up adds the column first, then runs raw SQL that inserts string names and their per-language
 * values.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations {
	[DbContext(typeof(TrackerContext))]
	[Migration("20210929194108_SendNewDeviceNotificationOrgSettings")]
	public partial class SendNewDeviceNotificationOrgSettings : Migration {
		
		protected override void Up(MigrationBuilder migrationBuilder) {
			// defaultValue true fills every existing organization row with true, since the column
			// is non-nullable.
			migrationBuilder.AddColumn<bool>(
					name: "IsNewDeviceNotificationOn",
					table: "Organizations",
					type: "bit",
					nullable: false,
					defaultValue: true
				);
			// The first right join with n.Id null inserts only names not yet present. The second
			// insert gives every name that has no value row at all, not only these three, one row
			// per language template, holding its default text.
			migrationBuilder.Sql(@"DECLARE @stringsToAdd TABLE
				(
					csname nvarchar(255),
					csvalue nvarchar(max)
				)
				INSERT INTO @stringsToAdd(csname, csvalue)
				SELECT 'ORGS.SETTINGS.NEW_DEVICE_NOTIFICATION', 'Send Email Notification to users when logging in from unknown device'
					union all
				SELECT 'ORGS.SETTINGS.NEW_DEVICE_NOTIFICATION.TOOLTIP', 'Enable/Disable email notifications for users when they logged from unknown device'
					union all
				SELECT 'ORGS.SETTINGS.EMAIL_NOTIFICATION_CONTROL','Email Notifications Control'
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

					WHERE v.Id is null;");
		}

		protected override void Down(MigrationBuilder migrationBuilder) {
			// Only the column is dropped; the seeded string rows remain.
			migrationBuilder.DropColumn("IsNewDeviceNotificationOn", "Organizations");
		}

	}
}
