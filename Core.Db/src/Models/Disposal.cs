/*
 * Persisted disposal transaction built on DisposalBase. It adds item link rows, a
 * database-generated Id, create and update times, an IsDeleted flag, media fields, and two
 * optional verifications. For the verification interfaces it maps DisposedById, Id and WitnessId
 * into the IVerifiable entity ids.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using Core.Db.Helpers;
using Core.Db.Mongo;

namespace Core.Db.Models
{
    public class Disposal : DisposalBase, ITransaction, IDbEntity, IEntity, IVerifiableTransaction, IVerifiable
    {
        public ICollection<DisposalItem> ItemIds { get; set; } = new List<DisposalItem>();

        /// <summary>
        /// Overrides the base setting of DatabaseGeneratedOption.None, so the database assigns this
        /// Id.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public override long Id { get; set; }
        [Required]
        public DateTimeOffset CreateDateTime { get; set; }
        public DateTimeOffset? UpdatedDateTime { get; set; }
        public bool? IsDeleted { get; set; }
        #region MediumDisposal
        public virtual MediumDisposal? MediumDisposal { get; set; }
        public long? RootMediaFolderId { get; set; }
        public int MediaAmount { get; set; }
        #endregion

        #region Verification

        public Guid? VerificationId { get; set; }
        [ForeignKey("VerificationId")]
        public Verification? Verification { get; set; }
        public Guid? WitnessVerificationId { get; set; }
        [ForeignKey("WitnessVerificationId")]
        public Verification? WitnessVerification { get; set; }
        long IVerifiable.VerificationEntityId => DisposedById;
        long IVerifiable.VerificationParentEntityId => Id;
        long? IVerifiable.WitnessVerificationEntityId => WitnessId;
        /// <summary>
        /// Builds the body from the label "Disposal", the count of ItemIds rows rather than Items,
        /// Date and OrganizationId, then lets the caller's delegate format it. For example, three
        /// linked items give a count of 3.
        /// </summary>
        string IVerifiable.GetVerificationDescription(Func<VerificationBody, string> getCustomVerificationDescription)
             => getCustomVerificationDescription(new VerificationBody("Disposal", ItemIds.Count, Date, OrganizationId));
        #endregion
        ICollection<ItemViewModel> IVerifiableTransaction.Items => Items;
    }
}
