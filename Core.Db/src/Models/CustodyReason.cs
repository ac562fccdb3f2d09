/*
 * Lookup entity for a named custody reason. It is linked to organizations through
 * CustodyReasonOrganization join rows and can be grouped under a custom dropdown category; both
 * links are left out of JSON.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class CustodyReason
    {
        public long Id { get; set; }
        public string? Name { get; set; }
     
        [JsonIgnore]
        public ICollection<CustodyReasonOrganization> Organizations { get; set; }

        public long? CustomDropdownCategoryId { get; set; }

        [ForeignKey("CustomDropdownCategoryId")]
        [JsonIgnore]
        public CustomDropdownCategory? CustomDropdownCategory { get; set; }

        /// <summary>
        /// Starts the organization links as an empty list, so callers can add to them without a
        /// null check.
        /// </summary>
        public CustodyReason()
        {
            Organizations = new List<CustodyReasonOrganization>();
        }
    }
}
