/*
 * Defines the stored tag entity, its counter row, its join rows to saved searches, and view models
 * that extend the tag. TagModel rows live in the "TagModels" table and belong to one organization
 * through OrganizationId. TagModelSavedSearch pairs one tag with one saved search using two
 * foreign key ids. TagsInfoViewModel and TagsCreateViewModel inherit every TagModel property, so
 * they carry all the stored fields plus their own extras.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    [Table("TagModels")]
    public class TagModel : Helpers.IEntity
    {
        [Key]
        public long Id { get; set; }
        public string Name { get; set; }
        [MaxLength(50)]
        public string Color { get; set; }
        public long OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }
        public bool Active { get; set; }
        public TagUsedBy TagUsedBy { get; set; }
        public long? CreatedById { get; set; }
        /// <summary>
        /// The creating user stays out of JSON output, so only CreatedById reaches the client.
        /// </summary>
        [ForeignKey("CreatedById"), JsonIgnore]
        public User CreatedBy { get; set; }
        [JsonIgnore]
        public List<TagModelSavedSearch> TagModelSavedSearches { get; set; }
        public TagModelCount TagModelCount { get; set; }
    }
    public class TagModelCount
    {
        [Key]
        public long Id { get; set; }
        public long TagModelId { get; set; }
        [ForeignKey("TagModelId")]
        public TagModel TagModel { get; set; }
        public int ItemsCount { get; set; }
        public int CasesCount { get; set; }
    }
    public class TagModelSavedSearch
    {
        public long TagModel_Id { get; set; }
        [ForeignKey("TagModel_Id")]
        public TagModel Tag { get; set; }
        public long SavedSearch_Id { get; set; }
        [ForeignKey("SavedSearch_Id")]
        public SavedSearch SavedSearch { get; set; }
    }
    public class TagsInfoViewModel : TagModel
    {
        /// <summary>
        /// These flat counts sit beside the inherited TagModelCount navigation, and nothing in this
        /// class keeps the two in step.
        /// </summary>
        public int ItemsCount { get; set; }
        public int CasesCount { get; set; }
        public string Owner { get; set; }
    }
    public class TagsCreateViewModel : TagModel
    {
        /// <summary>
        /// A caller that omits GroupId gets 0.
        /// </summary>
        public long GroupId { get; set; } = 0;
    }

    public class TagModelData
    {
        public List<TagsInfoViewModel> TagData { get; set; }
    }
}
