/*
 * Link row joining a CheckOutReason to an Organization through their _Id columns. The organization
 * navigation is left out of JSON.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class CheckOutReasonOrganization
    {
        public long CheckOutReason_Id { get; set; }

        public long Organization_Id { get; set; }

        [ForeignKey("CheckOutReason_Id")]
        public CheckOutReason CheckOutReason { get; set; }

        [ForeignKey("Organization_Id")]
        [JsonIgnore]
        public Organization Organization { get; set; }
    }
}
