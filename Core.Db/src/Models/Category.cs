/*
 * Named category that can be linked to organizations, forms and reports and optionally tied to a
 * custom dropdown category. It also holds collections of required secondary and tertiary
 * approvals.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class Category
    {
        /// <summary>
        /// Only Organizations is initialised here. CategoryForms, CategoryReports and both approval
        /// collections stay null unless they are loaded or assigned.
        /// </summary>
        public Category()
        {
            Organizations = new List<CategoryOrganization>();
        }

        public long Id { get; set; }

        [Required(ErrorMessage = "Name is required")]
        public string Name { get; set; }

        /// <summary>
        /// JsonIgnore keeps the organization, form and report links out of serialized output, while
        /// both approval collections are serialized.
        /// </summary>
        [JsonIgnore]
        public ICollection<CategoryOrganization> Organizations { get; set; }

        public long? CustomDropdownCategoryId { get; set; }

        [ForeignKey("CustomDropdownCategoryId")]
        public CustomDropdownCategory CustomDropdownCategory { get; set; }

        [JsonIgnore]
        public ICollection<CategoryForm> CategoryForms { get; set; }

        [JsonIgnore]
        public ICollection<CategoryReport> CategoryReports { get; set; }
        public ICollection<RequiredSecondaryApproval> RequiredSecondaryApprovals { get; set; }
        public ICollection<RequiredTertiaryApproval> RequiredTertiaryApprovals { get; set; }
    }
}
