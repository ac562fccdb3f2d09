/*
 * Field display rule; Optional is 0 and the default, Hidden is 1.
 */
namespace Core.Db.Models;

public enum FieldRecordType
{
    Optional = 0,
    Hidden = 1
}
