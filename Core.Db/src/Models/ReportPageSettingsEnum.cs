/*
 * Report page placement choices; None is 0 and the default.
 */
namespace Core.Db.Models;

public enum ReportPageSettingsEnum
{
    None = 0,
    Top = 1,
    Bottom = 2,
    ExtendedTop = 3,
    ExtendedBottom = 4
}
