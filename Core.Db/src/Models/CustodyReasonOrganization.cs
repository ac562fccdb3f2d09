/*
 * Join entity pairing one organization with one custody reason, forming the many-to-many link
 * between them; only the organization side is excluded from JSON output.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class CustodyReasonOrganization
    {
        public long Organization_Id { get; set; }
        [ForeignKey("Organization_Id")]
        [JsonIgnore]
        public Organization Organization { get; set; }

        public long CustodyReason_Id { get; set; }
        [ForeignKey("CustodyReason_Id")]
        public CustodyReason CustodyReason { get; set; }
    }
}
