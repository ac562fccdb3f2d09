/*
 * Join row that links a person type to an organisation through two foreign keys, and backs
 * PersonType.Organizations.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class PersonTypeOrganization
    {
        public long PersonType_Id { get; set; }

        [ForeignKey(nameof(PersonType_Id))]
        public PersonType PersonType { get; set; }

        public long Organization_Id { get; set; }

        /// <summary>
        /// Hidden from JSON output, so each link serialises without its organisation.
        /// </summary>
        [ForeignKey(nameof(Organization_Id))]
        [JsonIgnore]
        public Organization Organization { get; set; }
    }
}
