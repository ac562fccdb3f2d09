/*
 * Flat record pairing an office id and name with that office's general-task-from user or
 * user-group id and two flags; it declares no keys or navigation properties.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class OfficeAutoDispositionReviewer
{
    public long OfficeId                   { get; set; }
    public string OfficeName               { get; set; }
    public long? GeneralTaskFromUserId      { get; set; }
    public long? GeneralTaskFromUserGroupId { get; set; }
    public bool IsDefault                   { get; set; }
    public bool? IsGeneralTaskFromUser      { get; set; }
}
