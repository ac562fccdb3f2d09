/*
 * Entity for a named offense type with an Active flag, an optional custom dropdown category, and
 * collections of follow-up days, organization links and auto-disposition settings.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class OffenseType
    {
        /// <summary>
        /// Db unique id
        /// </summary>
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// OffenseType Name
        /// </summary>
        [Required(ErrorMessage = "Name is required")]
        public string Name { get; set; }

        /// <summary>
        /// Entity is Active
        /// </summary>
        public bool Active { get; set; }

        public virtual ICollection<FollowUpDays> OrganizationOffenseTypeFollowUpDays { get; set; }
        /// <summary>
        /// AlertSetting / Custom Dropdown Id
        /// </summary>
        public long? CustomDropdownCategoryId { get; set; }

        [ForeignKey("CustomDropdownCategoryId")]
        public CustomDropdownCategory CustomDropdownCategory { get; set; }

        /// <summary>
        /// Organization links are kept out of JSON output.
        /// </summary>
        [JsonIgnore]
        public ICollection<OffenseTypeOrganization> Organizations { get; set; }

        public ICollection<AutoDispositionSetting> AutoDispositionSettings { get; set; }

        /// <summary>
        /// Organizations and AutoDispositionSettings start as empty lists, while
        /// OrganizationOffenseTypeFollowUpDays is not initialized and stays null on a new object
        /// until it is set or loaded.
        /// </summary>
        public OffenseType()
        {
            Organizations = new List<OffenseTypeOrganization>();
            AutoDispositionSettings = new List<AutoDispositionSetting>();
        }
    }
}
