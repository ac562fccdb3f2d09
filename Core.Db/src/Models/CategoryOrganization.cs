/*
 * Link row joining a Category to an Organization through Category_Id and Organization_Id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class CategoryOrganization
    {
        public long Category_Id { get; set; }

        [ForeignKey("Category_Id")]
        public Category Category { get; set; }

        public long Organization_Id { get; set; }

        /// <summary>
        /// The organization is left out of JSON; the category is not.
        /// </summary>
        [ForeignKey("Organization_Id")]
        [JsonIgnore]
        public Organization Organization { get; set; }
    }
}
