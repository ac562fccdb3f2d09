/*
 * Join entity pairing one disposal method with one organization for their many-to-many link; the
 * organization navigation is excluded from JSON.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class DisposalMethodOrganization
    {
        public long DisposalMethod_Id { get; set; }
        public long Organization_Id { get; set; }

        [ForeignKey("DisposalMethod_Id")]
        public DisposalMethod DisposalMethod { get; set; }

        [ForeignKey("Organization_Id")]
        [JsonIgnore]
        public Organization Organization { get; set; }
    }
}
