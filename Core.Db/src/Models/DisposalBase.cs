/*
 * Abstract base holding the disposal fields shared by derived types. These are notes, dates,
 * method, the disposing user, an optional disposal user and witness, organization and office. It
 * also carries an unmapped Items list of view models.
 */
using Core.Db.Helpers;
using Core.Db.Mongo;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public abstract class DisposalBase
    {
        /// <summary>
        /// Not database-generated here; a derived type can override it to change that, as Disposal
        /// does.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public virtual long Id { get; set; }
        public string Notes { get; set; }
        public DateTimeOffset Date { get; set; }
        public DateTimeOffset? ActualDisposedDate {  get; set; }
        public long MethodId { get; set; }
        [ForeignKey("MethodId")]
        public DisposalMethod Method { get; set; }
        public long DisposedById { get; set; }
        [ForeignKey("DisposedById")]
        public User DisposedBy { get; set; }
        public long? DisposalUserId { get; set; }
        [ForeignKey("DisposalUserId")]
        public User? DisposalUser { get; set; }
        public long? WitnessId { get; set; }
        [ForeignKey("WitnessId")]
        public User Witness { get; set; }
        public long OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        public Organization? Organization { get; set; }

        public long OfficeId { get; set; }
        [ForeignKey("OfficeId")]
        public Office? Office { get; set; }
        /// <summary>
        /// Not mapped to a column; the constructor starts it empty, so a new instance never has a
        /// null list unless it is reassigned.
        /// </summary>
        [NotMapped]
        public ICollection<ItemViewModel> Items { get; set; }
        public DisposalBase()
        {
            Items = new List<ItemViewModel>();
        }
    }
}
