/*
 * Attachment write mode; AppendOnly is 0 and therefore the default.
 */
namespace Core.Db.Models.Enums;

public enum AttachmentsMode
{
    AppendOnly = 0,
    Overwrite = 1
}
