/*
 * Persists a user's named search within an organisation. It keeps the target model and parameters
 * as strings, flags for copied, history and shared-items searches, and a version. It links to
 * widget templates, tags and other saved searches through join rows, and keeps an unmapped Tags
 * list for in-memory use.
 */
using Core.Db.Helpers;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using Toolbelt.ComponentModel.DataAnnotations.Schema.V5;

namespace Core.Db.Models
{
    /// <summary>
    ///     A user's saved search query
    /// </summary>
    public class SavedSearch
    {
        [Key]
        public long Id { get; set; }

        /// <summary>
        ///     Name of the saved search
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     Active/Non-Active
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Model and SearchParameters are plain strings; this class does not parse them.
        /// </summary>
        public string Model { get; set; }

        public string SearchParameters { get; set; }

        /// <summary>
        ///     Organization the saved search resides
        /// </summary>
        [IndexColumnAttribute("IX_SavedSearch_OrgId")]
        public long OrganizationId { get; set; }
        /// <summary>
        /// System.Text.Json's JsonIgnore hides the organisation and user objects, while their ids
        /// are still serialised.
        /// </summary>
        [ForeignKey(nameof(OrganizationId))]
        [JsonIgnore]
        public Organization Organization { get; set; }

        [IndexColumnAttribute("IX_SavedSearch_UserId")]
        public long UserId { get; set; }
        [ForeignKey(nameof(UserId))]
        [JsonIgnore]
        public User User { get; set; }

        public bool IsCopied { get; set; }

        public bool IsHistorySearch { get; set; }

        public bool IsSharedItemsSearch { get; set; }

        public List<TemplateWidgetSavedSearch> TemplateWidgetSavedSearch { get; set; }
        /// <summary>
        /// Children and Parents both hold SavedSearchesDependency rows that link this search to
        /// other saved searches.
        /// </summary>
        [JsonIgnore]
        public List<SavedSearchesDependency> Children { get; set; }
        /// <summary>
        /// Not stored, and it starts as an empty list with a private setter. It is never null on a
        /// new instance, and callers add to it rather than replace it.
        /// </summary>
        [NotMapped]
        public List<TagModel> Tags { get; private set; } = new List<TagModel>();
        [JsonIgnore]
        public List<SavedSearchesDependency> Parents { get; set; }

        public List<TagModelSavedSearch> TagModelSavedSearches { get; set; }

        public SavedSearchVersionEnum Version { get; set; }

        
    }
}
