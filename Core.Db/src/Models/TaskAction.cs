/*
 * A named action that belongs to one organization and is linked to the task templates that use it.
 * A static factory supplies three default actions.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class TaskAction
    {
        public long Id { get; set; }

        [Required(ErrorMessage = "Name is required")]
        public string Name { get; set; }

        public long OrganizationId { get; set; }

        [ForeignKey("OrganizationId")]
        [JsonIgnore]
        public Organization Organization { get; set; }

        [JsonIgnore]
        public List<TaskTemplate> TaskTemplates { get; set; }

        /// <summary>
        /// Each call builds new objects with only Name set, so Id and OrganizationId stay 0 until a
        /// caller assigns them.
        /// </summary>
        public static List<TaskAction> GetDefaultTaskActions() => new List<TaskAction>()
        {
            new TaskAction() {Name = "Must be Rendered Safe"},
            new TaskAction() {Name = "Seal Requires Signature and Date" },
            new TaskAction() {Name = "Package Must be Sealed"}
        };
    }
}
