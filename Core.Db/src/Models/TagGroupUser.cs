/*
 * Join row linking one user to one tag group. The TagGroup navigation is hidden from JSON output,
 * while the User object is serialised.
 */
using Core.Db.Helpers;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class TagGroupUser : IEntity
    {
        [Key]
        public long Id { get; set; }
        public long TagGroupId { get; set; }


        public long UserId { get; set; }
        [ForeignKey(nameof(UserId))]
        public User User { get; set; }

        [ForeignKey(nameof(TagGroupId))]
        [JsonIgnore]
        public TagGroup TagGroup { get; set; }
    }
}
