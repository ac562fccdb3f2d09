/*
 * Join row linking one tag group to one tag. Both navigations are left out of System.Text.Json
 * output, so only the two ids are serialised.
 */
using Core.Db.Helpers;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class TagGroupTag : IEntity
    {
        [Key]
        public long Id { get; set; }

        public long TagGroupId { get; set; }
        [ForeignKey(nameof(TagGroupId))]
        [JsonIgnore]
        public TagGroup TagGroup { get; set; }

        public long TagModelId { get; set; }
        [ForeignKey(nameof(TagModelId))]
        [JsonIgnore]
        public TagModel TagModel { get; set; }  
    }
}
