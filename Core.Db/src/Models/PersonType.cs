/*
 * Defines a named person type with an active flag and an optional custom dropdown category. Its
 * organisation links are held as PersonTypeOrganization rows.
 */
using Core.Db.Helpers;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class PersonType
    {
        [Key]
        public long Id { get; set; }

        [Required(ErrorMessage = "Name is required")]
        public string Name { get; set; }

        [Required(ErrorMessage = "Active is required")]
        public bool Active { get; set; }

        /// <summary>
        /// Newtonsoft's JsonIgnore keeps the organisation links out of serialised output.
        /// </summary>
        [JsonIgnore]
        public ICollection<PersonTypeOrganization> Organizations { get; set; }

        /// <summary>
        /// Nullable, so a type may have no dropdown category.
        /// </summary>
        public long? CustomDropdownCategoryId { get; set; }

        [ForeignKey(nameof(CustomDropdownCategoryId))]
        public CustomDropdownCategory CustomDropdownCategory { get; set; }
    }
}
