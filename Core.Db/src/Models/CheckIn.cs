/*
 * Stored check-in transaction. It extends CheckInBase with item link rows, audit times, a
 * soft-delete flag, media details and two optional verifications, one of them for the witness. It
 * implements IVerifiable by mapping its own members onto that contract.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Core.Db.Helpers;

namespace Core.Db.Models
{
    public class CheckIn : CheckInBase, ITransaction, IDbEntity, IEntity, IVerifiableTransaction, IVerifiable
    {
        public ICollection<CheckInItem> ItemIds { get; set; } = new List<CheckInItem>();

        public CheckIn() { }

        /// <summary>
        /// Overrides the base Id so that the database generates it; CheckInBase declares it as not
        /// generated.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public override long Id { get; set; }

        /// <summary>
        /// Marked as computed, so EF does not write a value set in code when it saves.
        /// </summary>
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTimeOffset CreateDateTime { get; set; }

        public DateTimeOffset? UpdatedDateTime { get; set; }

        public bool? IsDeleted { get; set; }

        public virtual MediumCheckIn MediumCheckIn { get; set; }
        public long? RootMediaFolderId { get; set; }
        public int MediaAmount { get; set; }

        public Guid? VerificationId { get; set; }

        [ForeignKey(nameof(VerificationId))]
        public Verification Verification { get; set; }

        public Guid? WitnessVerificationId { get; set; }

        [ForeignKey("WitnessVerificationId")]
        public Verification WitnessVerification { get; set; }

        /// <summary>
        /// The person returning the items, not the user who checked them in, is the party verified,
        /// and the check-in itself is the parent.
        /// </summary>
        long IVerifiable.VerificationEntityId => ReturnedById;

        long IVerifiable.VerificationParentEntityId => Id;

        /// <summary>
        /// Mirrors WitnessId, so a check-in without a witness gives null here.
        /// </summary>
        long? IVerifiable.WitnessVerificationEntityId => WitnessId;

        /// <summary>
        /// Builds a VerificationBody from the label "Check In", the count of ItemIds link rows,
        /// Date and OrganizationId, then lets the caller's delegate produce the text. For example,
        /// three linked rows give a count of 3.
        /// </summary>
        string IVerifiable.GetVerificationDescription(Func<VerificationBody, string> getCustomVerificationDescription)
            => getCustomVerificationDescription.Invoke(new VerificationBody("Check In", ItemIds.Count, Date, OrganizationId));
    }
}
