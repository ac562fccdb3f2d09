/*
 * A stored transfer of items between people. It adds a database-made key, a database-computed
 * creation time, an optional soft-delete flag, media fields and verification links on top of
 * TransferBase. Its explicit IVerifiable members verify the receiving person, use the transfer id
 * as the parent and use WitnessId for the witness.
 */
using Core.Db.Helpers;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class Transfer : TransferBase, ITransaction, IVerifiableTransaction
    {
        public Transfer() : base() { }

        /// <summary>
        /// This replaces the base class's DatabaseGeneratedOption.None, so the database assigns
        /// Transfer ids.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public override long Id { get; set; }

        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTimeOffset CreateDateTime { get; set; }

        public DateTimeOffset? UpdatedDateTime { get; set; }

        public bool? IsDeleted { get; set; }

        public virtual MediumTransfer MediumTransfer { get; set; }

        public long? RootMediaFolderId { get; set; }

        public int MediaAmount { get; set; }

        [NotMapped]
        public bool IsLocationRequired => false;

        #region IVerifiable

        public Guid? VerificationId { get; set; }

        [ForeignKey("VerificationId")]
        public Verification Verification { get; set; }

        public Guid? WitnessVerificationId { get; set; }

        [ForeignKey("WitnessVerificationId")]
        public Verification WitnessVerification { get; set; }

        long IVerifiable.VerificationEntityId => TransferredToId;

        long IVerifiable.VerificationParentEntityId => Id;

        long? IVerifiable.WitnessVerificationEntityId => WitnessId;

        /// <summary>
        /// The description counts the persisted ItemIds rows, not the unmapped Items list. For
        /// example, three TransferItem rows pass 3. The caller's formatter turns the body into
        /// text.
        /// </summary>
        string IVerifiable.GetVerificationDescription(Func<VerificationBody, string> getCustomVerificationDescription) => getCustomVerificationDescription(new VerificationBody("Transfer", ItemIds.Count, Date, OrganizationId));

        #endregion
    }
}
