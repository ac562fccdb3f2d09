/*
 * A subtype under one task type and one organization, keyed by a database identity Id. A static
 * method maps each default subtype name to the name of a default task type.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class TaskSubType
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        [Required(ErrorMessage = "Name is required")]
        public string Name { get; set; }

        public long TaskTypeId { get; set; }

        [ForeignKey("TaskTypeId")]
        [JsonIgnore]
        public TaskType TaskType { get; set; }

        public long OrganizationId { get; set; }

        [ForeignKey("OrganizationId")]
        [JsonIgnore]
        public Organization Organization { get; set; }

        [JsonIgnore]
        public List<TaskTemplate> TaskTemplates { get; set; }

        /// <summary>
        /// The task type is picked by list position, and each call builds a fresh default list.
        /// Index 2 gives "Transfer Request" and index 1 gives "Error Correction", so reordering
        /// TaskType's defaults changes this mapping.
        /// </summary>
        public static Dictionary<string, string> GetDefaultTaskSubTypes()
        {
            var other = TaskType.GetDefaultTaskTypes()[2].Name;
            var documentation = TaskType.GetDefaultTaskTypes()[1].Name;

            // Keys are subtype names and values are parent type names. For example,
            // "Documentation" maps to "Error Correction". Repeating a key would make the
            // initializer throw.
            return new Dictionary<string, string>
            {
                { "Packaging and Labeling", documentation },
                { "Documentation", documentation },
                { "Courtesy Reminder", documentation },
                { "Other", other },
                { "Lab", other },
            };
        }
    }
}
