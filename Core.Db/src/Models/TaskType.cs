/*
 * A task type owned by an organization. It has an identity key, a required name, a flag for
 * whether actions are allowed, and a delivery option. A static factory supplies the default set.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class TaskType 
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        [Required(ErrorMessage = "Name is required")]
        public string Name { get; set; }

        public bool IsActionAllowed { get; set; }

        public TaskDeliveryOption TaskDeliveryOption { get; set; }
        public long OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        [JsonIgnore]
        public Organization Organization { get; set; }

        [JsonIgnore]
        public List<TaskTemplate> TaskTemplates { get; set; }

        /// <summary>
        /// Order matters here: TaskSubType.GetDefaultTaskSubTypes reads positions 1 and 2, so
        /// inserting or moving entries changes which type the default subtypes attach to. Only
        /// "Error Correction" allows actions. Each call returns new objects whose Id and
        /// OrganizationId are 0.
        /// </summary>
        public static List<TaskType> GetDefaultTaskTypes() => new List<TaskType>()
        {
            new TaskType{Name = "General", IsActionAllowed = false},
            new TaskType{Name = "Error Correction", IsActionAllowed = true },
            new TaskType{Name = "Transfer Request", IsActionAllowed = false},
            new TaskType{Name = "Auto Disposition Authorization", IsActionAllowed = false},
            new TaskType{Name = "Item Past Expected Return Date", IsActionAllowed = false},
            new TaskType{Name = "Other", IsActionAllowed = false},
        };
    }
}
