using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    /// <summary>
    /// Gives a user the permissions of a group in one office.
    /// </summary>
    public class UserOfficePermission
    {
        public long Id { get; set; }
        public long UserId { get; set; }
        public long OfficeId { get; set; }
        [ForeignKey("OfficeId")]
        public Office Office { get; set; }
        public long GroupId { get; set; }
    }
}
