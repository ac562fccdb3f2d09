/*
 * Lookup entity for a named disposal method. It is linked to organizations through
 * DisposalMethodOrganization rows and can be grouped under a custom dropdown category; both links
 * are hidden from JSON.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class DisposalMethod
    {
        [Key]
        public long Id { get; set; }
        [Required(ErrorMessage = "Name is required.")]
        public string Name { get; set; }
        
        [JsonIgnore]
        public ICollection <DisposalMethodOrganization> Organizations { get; set; }

        public long? CustomDropdownCategoryId { get; set; }

        [ForeignKey("CustomDropdownCategoryId")]
        [JsonIgnore]
        public CustomDropdownCategory? CustomDropdownCategory { get; set; }
    }
}
