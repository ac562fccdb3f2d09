/*
 * Assigns a form to an organisation through three foreign keys, optionally narrowed to one person
 * type.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class PersonTypeForm
    {
        public long Id { get; set; }

        /// <summary>
        /// Nullable, so a row with no person type ties the form to the organisation alone.
        /// </summary>
        public long? PersonTypeId { get; set; }

        public long FormId { get; set; }

        public long OrganizationId { get; set; }

        [ForeignKey(nameof(PersonTypeId))]
        public PersonType PersonType { get; set; }

        [ForeignKey(nameof(FormId))]
        public Form Form { get; set; }

        [ForeignKey(nameof(OrganizationId))]
        public Organization Organization { get; set; }
    }
}
