/*
 * Holds one formatting string per organisation. Id is both the key and the foreign key to that
 * organisation, so the two share an id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class PersonViewConfiguration
    {
        [Key]
        [ForeignKey(nameof(Organization))]
        public long Id { get; set; }

        public string FormattingString { get; set; }

        [JsonIgnore]
        public virtual Organization Organization { get; set; }
    }
}
