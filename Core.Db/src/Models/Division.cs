/*
 * Division within one organization, with an optional commander user. Its organization, units and
 * users are excluded from JSON, so serialized output carries the scalar fields and the commander.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class Division
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public long? CommanderId { get; set; }
        [ForeignKey("CommanderId")]
        public User? Commander { get; set; }
        public long OrganizationId { get; set; }
        [JsonIgnore]
        [ForeignKey("OrganizationId")]
        public Organization? Organization { get; set; }
        [JsonIgnore]
        public ICollection<Unit> Units { get; set; }
        [JsonIgnore]
        public ICollection<User> Users { get; set; }
    }
}
