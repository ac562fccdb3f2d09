using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    /// <summary>
    /// Fields shared by a group and the copy of it kept in user history.
    /// </summary>
    public abstract class GroupBase
    {
        public long Id { get; set; }
        public long OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }
    }
}
