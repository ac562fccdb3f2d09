/*
 * A reusable task blueprint for one organization. It holds a title, a message, an optional due-day
 * count, a required task type, an optional subtype, and flags for emailing and for disposition
 * authorization actions. JsonIgnore here is Newtonsoft's, so these navigations are hidden only
 * when Newtonsoft does the serializing.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Core.Db.Models
{
    public class TaskTemplate
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public int? DueDays { get; set; }
        [JsonIgnore]
        public List<TaskAction> TaskActions { get; set; }
        public long OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        [JsonIgnore]
        public Organization Organization { get; set; }
        public long TaskTypeId { get; set; }
        [ForeignKey("TaskTypeId")]
        [JsonIgnore]
        public TaskType TaskType { get; set; }
        /// <summary>
        /// The subtype is nullable, so a template can have none, while TaskTypeId is always
        /// present.
        /// </summary>
        public long? TaskSubTypeId { get; set; }
        [ForeignKey("TaskSubTypeId")]
        [JsonIgnore]
        public TaskSubType TaskSubType { get; set; }
        public bool EmailUser { get; set; }
        public bool UseDispositionAuthorizationActions { get; set; }
    }
}
