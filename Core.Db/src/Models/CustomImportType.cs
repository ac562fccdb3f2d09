/*
 * Custom import variants; only one is defined, at value 0.
 */
namespace Core.Db.Models;

public enum CustomImportType
{
    SiemensPeople = 0
}
