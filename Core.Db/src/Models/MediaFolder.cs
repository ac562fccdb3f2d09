/*
 * Entity for a named media folder tied to an organization and an office id, with an Active flag.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{

    public class MediaFolder
    {
        /// <summary>
        /// No key attribute is given; Id is the key by Entity Framework's naming convention.
        /// </summary>
        public long Id { get; set; }
        public string Name { get; set; }
        public long OfficeId { get; set; }
        public long OrganizationId { get; set; }

        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }
        public bool Active { get; set; }
    }
}
