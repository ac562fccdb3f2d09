/*
 * Case-number formatting rules for one organization, stored under that organization's primary key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class CaseNumberConfiguration
    {
        /// <summary>
        /// Id is both the key and the foreign key to Organization, so an organization has at most
        /// one configuration.
        /// </summary>
        [Key]
        [ForeignKey(nameof(Organization))] // FK
        public long Id { get; set; }

        public bool IsFormattingRequired { get; set; }

        public string FormattingPattern { get; set; }

        public string FormattingValidationMessage { get; set; }

        /// <summary>
        /// Not stored in the table; it exists only on the object.
        /// </summary>
        [NotMapped]
        public string ExamplePattern { get; set; }

        public bool IsDefaultCaseNumberPrefix { get; set; }

        public string DefaultCaseNumberPrefix { get; set; }
        
        /// <summary>
        /// JsonIgnore keeps the organization out of serialized output.
        /// </summary>
        [JsonIgnore]
        public virtual Organization Organization { get; set; }
    }
}
