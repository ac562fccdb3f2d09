/*
 * Membership row that puts one user into one user group. Both navigations are JsonIgnore, so a
 * serialized row carries only the two ids.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class UserGroupUser
    {
        public long UserGroup_Id { get; set; }

        public long User_Id { get; set; }

        [ForeignKey("User_Id")]
        [JsonIgnore]
        public User? User { get; set; }

        [ForeignKey("UserGroup_Id")]
        [JsonIgnore]
        public UserGroup? UserGroup { get; set; }
    }
}
