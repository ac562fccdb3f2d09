/*
 * Adds UI and error-message strings to the localization tables, supplying a default for each
 * missing name and a per-template value for each name that has none. The migration runs one raw
 * SQL batch: it stages name/default pairs in a table variable, inserts the names that
 * CustomStringNames lacks, then fills CustomStringValues for every language template. Both inserts
 * skip rows that already exist, so running the batch against a database that already has some of
 * these names adds only what is missing. Several defaults contain {0} or {1} placeholders, so the
 * code that reads these strings is expected to format them with arguments.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations;

[DbContext(typeof(TrackerContext))]
[Migration("20220705165637_DivisionAndUnitsTranslation")]
public partial class DivisionAndUnitsTranslation : Migration {
    /// <summary>
    /// Applies the strings in a single Sql call, so the name insert runs before the value insert
    /// and its new rows, with their generated Ids, are visible when values are built. Reversing the
    /// two inserts would leave the new names without any values until another run.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder) {
			// The first insert right-joins the staged pairs to CustomStringNames on the name and
			// keeps rows where n.Id is null, so only absent names are added. A name that already
			// exists keeps its stored DefaultValue, and the text listed here is ignored for it.
			// The second insert right-joins values to names and keeps names with no value row at
			// all. It then crosses them with every LanguageTemplates row, copying DefaultValue as
			// each Value. For example, with three templates, a newly added name yields three value
			// rows. This covers any name in the table lacking values, not just the ones staged
			// here. A name that already has a value under even one template gets no rows from this
			// insert. If LanguageTemplates is empty, no values are inserted.
			migrationBuilder.Sql (@"
				DECLARE @stringsToAdd TABLE (csname nvarchar(255),csvalue nvarchar(max))
                
                INSERT INTO @stringsToAdd(csname, csvalue)
                    SELECT 'GENERAL.DIVISION', 'Division'
                        UNION ALL
                    SELECT 'GENERAL.UNIT', 'Unit'
                        UNION ALL
                    SELECT 'ORGS.SETTINGS.DIVISIONS_UNITS.HEADING', 'Divisions and Units'
                        UNION ALL
                    SELECT 'ORGS.SETTINGS.DIVISIONS_UNITS.SETUP.HEADING', 'Divisions and Units Setting'
                        UNION ALL
                    SELECT 'ORGS.SETTINGS.DIVISIONS_UNITS.ENABLE.LABEL', 'Use Divisions and Units'
                        UNION ALL
                    SELECT 'UNIT.SELECT.TOOLTIP', 'Select Unit'
                        UNION ALL
                    SELECT 'UNIT.NAME', 'Unit name'
                        UNION ALL
                    SELECT 'UNIT.CODE', 'Unit Code'
                        UNION ALL
                    SELECT 'UNIT.DIVISION', 'Division'
                        UNION ALL
                    SELECT 'UNIT.COMMANDER', 'Unit Commander'
                        UNION ALL
                    SELECT 'UNIT.NUMBER_OF_OFFICERS', 'Number of Officers '
                        UNION ALL
                    SELECT 'UNIT.EDIT.MODAL_HEADING', 'Edit Unit'
                        UNION ALL
                    SELECT 'UNIT.ADD.MODAL_HEADING', 'Add new Unit'
                        UNION ALL
                    SELECT 'UNIT.DELETE_UNIT_TITLE', 'Delete Unit'
                        UNION ALL
                    SELECT 'UNIT.DELETE_UNIT', 'Are you sure you want to delete this Unit?'
                        UNION ALL
                    SELECT 'UNITS.UNITS', 'Units'
                        UNION ALL
                    SELECT 'UNIT.LIST.BUTTON_ADD', 'Add Unit'
                        UNION ALL
                    SELECT 'UNIT.ALL', 'All Units'
                        UNION ALL
                    SELECT 'UNIT.NO_UNIT', 'Unassigned'
                        UNION ALL
                    SELECT 'DIVISION.SELECT.TOOLTIP', 'Select Division'
                        UNION ALL
                    SELECT 'DIVISION.NAME', 'Division Name'
                        UNION ALL
                    SELECT 'DIVISION.COMMANDER', 'Division Commander'
                        UNION ALL
                    SELECT 'DIVISION.NUMBER_OF_OFFICERS', 'Number of Officers'
                        UNION ALL
                    SELECT 'DIVISION.NUMBER_OF_UNITS', 'Number of Units'
                        UNION ALL
                    SELECT 'DIVISIONS.LIST.BUTTON_ADD', 'Add new Division'
                        UNION ALL
                    SELECT 'DIVISION.DELETE_DIVISION_TITLE', 'Delete Division'
                        UNION ALL
                    SELECT 'DIVISION.DELETE_DIVISION', 'Are you sure you want to delete this Division?'
                        UNION ALL
                    SELECT 'DIVISION.EDIT.MODAL_HEADING', 'Edit Division'
                        UNION ALL
                    SELECT 'DIVISION.ADD.MODAL_HEADING', 'Add new Division'
                        UNION ALL
                    SELECT 'DIVISION.ALL', 'All Divisions'
                        UNION ALL
                    SELECT 'DIVISIONS.DIVISIONS', 'Divisions'
                        UNION ALL
                    SELECT 'DIVISION.NO_DIVISION', 'Unassigned'
                        UNION ALL
                    SELECT 'USERS.MASS_UPDATE_DIVISION_UNIT', 'Mass update users division and unit'
                        UNION ALL
                    SELECT 'USERS.LIST.MASS_UPDATE_DIVISION_UNIT', 'Mass update users division and unit'
                        UNION ALL
                    SELECT 'DIVISION.ERROR.EXISTS', 'Division with the name {0} already exists'
                        UNION ALL
                    SELECT 'DIVISION.ERROR.COMMANDER_INVALID_ORG', 'Division commander cannot be from different organization'
                        UNION ALL
                    SELECT 'UNIT.ERROR.NEW_COMMANDER_IS_DIVISION_COMMANDER', 'Unable to assign Unit Commander, user is `{0}` Division commander in '
                        UNION ALL
                    SELECT 'DIVISION.ERROR.COMMANDER_NOT_FOUND', 'Division Commander not found'
                     UNION ALL
                    SELECT 'DIVISION.ERROR.NOT_FOUND', 'Division not Found'
                        UNION ALL
                    SELECT 'DIVISION.ERROR.DELETE_WITH_UNITS', 'Cannot Delete Division with Units'
                        UNION ALL
                    SELECT 'DIVISION.ERROR.DELETE_WITH_OFFICERS', 'Cannot Delete Division with officers assigned to it'
                        UNION ALL
                    SELECT 'UNIT.ERROR.EXISTS', 'Unit with the name {0} already exists in division'
                        UNION ALL
                    SELECT 'UNIT.ERROR.COMMANDER_NOT_FOUND', 'Unit Commander not found'
                        UNION ALL
                    SELECT 'UNIT.ERROR.COMMANDER_INVALID_ORG', 'Unit commander cannot be from different organization'
                        UNION ALL
                    SELECT 'UNIT.ERROR.DELETE_WITH_OFFICERS', 'Cannot Delete Unit with officers assigned to it'
                        UNION ALL
                    SELECT 'UNIT.ERROR.NOT_FOUND', 'Unit not found'
                        UNION ALL
                    SELECT 'UNIT.ERROR.NOT_FOUND_IN_DIVISION', 'Unit not found in division {0}'
                        UNION ALL
                    SELECT 'USER.ERROR.CANNOT_CHANGE_DIVISION_OF_DIVISION_COMMANDER', 'Cannot move user {0} to new division, User is the commander of division {1}'
                        UNION ALL
                    SELECT 'USER.ERROR.CANNOT_CHANGE_UNIT_OF_UNIT_COMMANDER', 'Cannot move user {0} to new unit, User is the commander of unit {1}'
                        UNION ALL
                    SELECT 'GENERAL.ERROR.NOT_ALL_USERS_FOUND_IN_ORG', 'Some users not found in Organization'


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
    /// Down has no statements, so rolling this migration back leaves the inserted names and values
    /// in the database.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder) {
    }
}
