/*
 * Join row linking an offense type to an organization through underscore-named key columns; the
 * organization side is left out of JSON, which keeps serialization from looping back.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class OffenseTypeOrganization
    {
        public long OffenseType_Id { get; set; }
        [ForeignKey("OffenseType_Id")]
        public OffenseType? Offense { get; set; }

        public long Organization_Id { get; set; }
        /// <summary>
        /// OrganizationBase.OffenseTypes holds these rows, so serializing this reference would lead
        /// back into the organization that owns the collection.
        /// </summary>
        [ForeignKey("Organization_Id")]
        [JsonIgnore]
        public Organization? Organization { get; set; }
    }
}
