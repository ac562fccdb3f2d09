/*
 * Export output format: Csv is 0 and the default, Excel is 1.
 */
namespace Core.Db.Models;

public enum ExportFileType
{
    Csv = 0,
    Excel = 1
}
