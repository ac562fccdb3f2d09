using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    /// <summary>
    /// Fields shared by an office and its history rows. Id and Guid are not generated here; Office
    /// overrides both as identity columns.
    /// </summary>
    public abstract class OfficeBase
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public virtual long Id { get; set; }
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public virtual Guid Guid { get; set; }
        public string Name { get; set; }
        public long OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }
        public bool Active { get; set; }
    }
}
