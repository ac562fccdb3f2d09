/*
 * Stored graph data text for one graph type within an organization.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class DashboardGraphDatum
    {
        [Key]
        public long Id { get; set; }

        public GraphType Type { get; set; }
        public string Data { get; set; }
        public long OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        public Organization Organizations { get; set; }
        /// <summary>
        /// Nullable, so a row may be stored without any user.
        /// </summary>
        public long? UserId { get; set; }  
        [ForeignKey("UserId")]
        public User User { get; set; }
    }
}
