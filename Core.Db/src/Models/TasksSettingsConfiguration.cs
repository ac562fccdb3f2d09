/*
 * Task email settings, one row per organization. Id is both the key and the foreign key to
 * Organization, so the settings share the organization's id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class TasksSettingsConfiguration
    {
        [Key]
        [ForeignKey("Organization")]
        public long Id { get; set; }

        public bool MoreDetailsInEmails { get; set; }

        public bool TurnOffEmailNotifications { get; set; }

        /// <summary>
        /// This unmapped property inverts the stored flag. Setting it to true stores
        /// TurnOffEmailNotifications as false, and reading it returns the negation.
        /// </summary>
        [NotMapped]
        public bool SendEmailNotifications
        {
            get => !TurnOffEmailNotifications;
            set => TurnOffEmailNotifications = !value;
        }

        [JsonIgnore]
        public virtual Organization Organization { get; set; }
    }
}
