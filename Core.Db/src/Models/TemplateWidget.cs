/*
 * A dashboard widget owned by a user within an office. It holds a list of saved-search entries,
 * and each entry adds its own title and its form, field, function and format choices.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class TemplateWidget
    {
        public TemplateWidget()
        {
            // New widgets start with an empty list, so entries can be added right away without a
            // null check.
            TemplateWidgetSavedSearches = new List<TemplateWidgetSavedSearch>();
        }

        [Key]
        public long Id { get; set; }
        public string Title { get; set; }

        public long OfficeId { get; set; }

        [ForeignKey("OfficeId")]
        [JsonIgnore]
        public Office Office { get; set; }

        public long UserId { get; set; }
        [ForeignKey("UserId")]
        [JsonIgnore]
        public User User { get; set; }

        public List<TemplateWidgetSavedSearch> TemplateWidgetSavedSearches { get; set; }
    }

    public class TemplateWidgetSavedSearch
    {
        [Key]
        public long Id { get; set; }

        public long TemplateWidgetId { get; set; }
        [ForeignKey("TemplateWidgetId")]
        [JsonIgnore]
        public TemplateWidget TemplateWidget { get; set; }

        public long SavedSearchId { get; set; }
        [ForeignKey("SavedSearchId")]
        [JsonIgnore]
        public SavedSearch SavedSearch { get; set; }

        public string Title { get; set; }
        /// <summary>
        /// FormId, FunctionId and FormatId are plain ints with no foreign key declared here.
        /// </summary>
        public int FormId { get; set; }
        public string FormFieldName { get; set; }
        public int FunctionId { get; set; }
        public int FormatId { get; set; }
    }
}
