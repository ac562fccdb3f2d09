/*
 * Saved list-view layout for a user and model type: a primary sort and an optional secondary sort,
 * page size, selection flag and organization scope. Its ordered CustomViewColumn rows each belong
 * to one view through CustomViewId.
 */
using Core.Db.Helpers;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class CustomView
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        public long? UserId { get; set; }
        [ForeignKey("UserId")]
        public User? User { get; set; }
        public ModelType ModelType { get; set; }
        public bool IsSelected { get; set; }
        [StringLength(255)]
        public string Name { get; set; }
        /// <summary>
        /// The primary sort is a field name string with a non-nullable direction.
        /// </summary>
        [MaxLength(255)]
        public string? OrderBy { get; set; }
        public bool OrderByAsc { get; set; }
        [MaxLength(255)]
        public string? ThenOrderBy { get; set; }
        /// <summary>
        /// The secondary sort is optional, so its direction is nullable alongside ThenOrderBy.
        /// </summary>
        public bool? ThenOrderByAsc { get; set; }
        public int PageSize { get; set; }
        public long? OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        [JsonIgnore]
        public Organization? Organization { get; set; }
        public ICollection<CustomViewColumn> Columns { get; set; }
    }

    public class CustomViewColumn
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        public long CustomViewId { get; set; }
        [ForeignKey("CustomViewId")]
        public CustomView CustomView { get; set; }
        /// <summary>
        /// Name allows 500 characters while Field allows 255, and Order holds the column's position
        /// within its view.
        /// </summary>
        [MaxLength(500)]
        public string Name { get; set; }
        public bool IsCustomField { get; set; }
        [MaxLength(255)]
        public string Field { get; set; }
        public int Order { get; set; }
    }
}
