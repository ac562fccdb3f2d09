/*
 * An organizational unit within a division, with an optional commander, an owning organization and
 * member users. The organization and the user list stay out of JSON, while the division and the
 * commander are serialized.
 */
using Core.Db.JsonConverters;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class Unit
    {
        [Key]
        public long Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }

        public long DivisionId { get; set; }

        /// <summary>
        /// The commander id is nullable, so a unit may have no commander.
        /// </summary>
        public long? CommanderId { get; set; }

        public long OrganizationId { get; set; }

        [ForeignKey("DivisionId")]
        public Division Division { get; set; }

        [ForeignKey("CommanderId")]
        public User Commander { get; set; }

        [JsonIgnore]
        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }

        [JsonIgnore]
        public ICollection<User> Users { get; set; }
    }
}
