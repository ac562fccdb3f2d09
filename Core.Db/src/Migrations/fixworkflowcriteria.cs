/*
 * Rewrites the stored matching-operation code of WorkflowFilters rows through raw SQL, choosing
 * rows by their field name and current code, as an EF Core migration registered against
 * TrackerContext. Up runs four UPDATE statements: the first two remap codes for one list of nine
 * field names, and the last two remap codes for the two officer field names. Down is empty.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations;

[Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(TrackerContext))]
[Microsoft.EntityFrameworkCore.Migrations.Migration("20230724201549_fix-workflow-criteria")]
public partial class fixworkflowcriteria : Microsoft.EntityFrameworkCore.Migrations.Migration
{
    /// <summary>
    /// No statement's new value matches any WHERE clause for the same field names, so each row
    /// changes at most once and running Up again changes nothing more.
    /// </summary>
    protected override void Up(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
    {       

        // Codes 6 and 7 both become 4, so a 'Creator' filter at 7 ends at 4, and afterwards it
        // can't be told apart from one that was at 6; other codes and field names are left alone.
        migrationBuilder.Sql(@"
                UPDATE 
	                WorkflowFilters 
                SET 
	                [RecordSelectionFilterMatchingOperation] = 4
                WHERE  
	                [RecordSelectionFilterFieldName] IN('Submitted By', 
                                                        'Sequential Case Number', 
                                                        'Sequential Org Number',
                                                        'Parent Sequential Org Number', 
                                                        'Recovery Date', 
                                                        'Creator',
                                                        'Created Date',
                                                        'Follow-Up Date',
                                                        'Offense Date' ) 
                    AND 
                    ([RecordSelectionFilterMatchingOperation] = 6 OR [RecordSelectionFilterMatchingOperation] = 7)
                ");

        // Only code 8 moves, to 5, for the same nine names; the 4s written by the statement above
        // don't match here.
        migrationBuilder.Sql(@"
                UPDATE 
                    WorkflowFilters 
                SET 
                    [RecordSelectionFilterMatchingOperation] = 5 
                WHERE 
                    [RecordSelectionFilterFieldName] IN ('Submitted By',
                                                        'Sequential Case Number', 
                                                        'Sequential Org Number', 
                                                        'Parent Sequential Org Number', 
                                                        'Recovery Date',
                                                        'Creator',
                                                        'Created Date',
                                                        'Follow-Up Date',
                                                        'Offense Date')
                    AND [RecordSelectionFilterMatchingOperation] = 8
                ");

        // Every code below 5 for the officer fields becomes 6, for example 2 becomes 6, while 5
        // itself is left for the next statement.
        migrationBuilder.Sql(@"
                UPDATE 
                    WorkflowFilters 
                SET 
                    [RecordSelectionFilterMatchingOperation] = 6 
                WHERE
                    [RecordSelectionFilterFieldName] IN( 'Primary Case Officer(s)', 'Case Officer(s)') 
                    AND [RecordSelectionFilterMatchingOperation] < 5 
                ");

        // A 'Case Officer(s)' filter at 5 ends at 8; rows just set to 6 don't match.
        migrationBuilder.Sql(@"
                UPDATE 
                    WorkflowFilters 
                SET 
                    [RecordSelectionFilterMatchingOperation] = 8 
                WHERE 
                    [RecordSelectionFilterFieldName] IN ('Primary Case Officer(s)' , 'Case Officer(s)')
                    AND [RecordSelectionFilterMatchingOperation] = 5 
                ");
            
    }

    /// <summary>
    /// Rolling back leaves the rewritten codes as they are.
    /// </summary>
    protected override void Down(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
    {

    }
}
