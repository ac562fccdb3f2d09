/*
 * Names a group of tags in one organisation, owned by one user. Join rows link it to its member
 * users and its tags.
 */
using Core.Db.Helpers;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class TagGroup : IEntity
    {
        [Key]
        public long Id { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }

        public long OrganizationId { get; set; }
        /// <summary>
        /// The organisation and owner objects are hidden from JSON, while their ids stay visible.
        /// </summary>
        [ForeignKey(nameof(OrganizationId))]
        [JsonIgnore]
        public Organization Organization { get; set; }

        public long GroupOwnerId { get; set; }
        [ForeignKey(nameof(GroupOwnerId))]
        [JsonIgnore]
        public User GroupOwner { get; set; }

        /// <summary>
        /// Both lists start empty, so they are never null on a new instance and can be added to at
        /// once.
        /// </summary>
        public List<TagGroupUser> TagGroupUsers { get; set; } = new List<TagGroupUser>();
        public List<TagGroupTag> TagGroupTags { get; set; } = new List<TagGroupTag>();
    }
}
