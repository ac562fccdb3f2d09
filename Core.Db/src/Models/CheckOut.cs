/*
 * Stored check-out transaction. It extends CheckOutBase with item link rows, audit times, a
 * soft-delete flag, media details, a past-due notification flag and two optional verifications. It
 * maps its own members onto IVerifiable and IVerifiableTransaction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Core.Db.Helpers;
using Core.Db.Mongo;

namespace Core.Db.Models
{
    public class CheckOut : CheckOutBase, ITransaction, IDbEntity, IEntity, IVerifiableTransaction, IVerifiable
    {
        public ICollection<CheckOutItem> ItemIds { get; set; } = new List<CheckOutItem>();

        public CheckOut() { }

        /// <summary>
        /// Generated by the database here, overriding the base setting of None.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public override long Id { get; set; }

        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTimeOffset CreateDateTime { get; set; }

        public DateTimeOffset? UpdatedDateTime { get; set; }

        public bool? IsDeleted { get; set; }

        public virtual MediumCheckOut MediumCheckOut { get; set; }
        public long? RootMediaFolderId { get; set; }
        public int MediaAmount { get; set; }

        /// <summary>
        /// Plain stored flag; nothing in this class sets or reads it.
        /// </summary>
        public bool PastDueNotificationCreated { get; set; }

        public Guid? VerificationId { get; set; }

        [ForeignKey(nameof(VerificationId))]
        public Verification Verification { get; set; }

        public Guid? WitnessVerificationId { get; set; }

        [ForeignKey("WitnessVerificationId")]
        public Verification WitnessVerification { get; set; }

        /// <summary>
        /// The person taking the items is the party verified, and the check-out is the parent. A
        /// check-out without a witness gives a null witness entity id.
        /// </summary>
        long IVerifiable.VerificationEntityId => TakenById;

        long IVerifiable.VerificationParentEntityId => Id;

        long? IVerifiable.WitnessVerificationEntityId => WitnessId;

        /// <summary>
        /// Labels the text "Check Out" and counts ItemIds, the stored link rows. An object whose
        /// ItemIds are not loaded therefore reports 0 even when Items is filled.
        /// </summary>
        string IVerifiable.GetVerificationDescription(Func<VerificationBody, string> getCustomVerificationDescription)
            => getCustomVerificationDescription.Invoke(new VerificationBody("Check Out", ItemIds.Count, Date, OrganizationId));

        /// <summary>
        /// Exposes the NotMapped Items from CheckOutBase through the interface. These view models
        /// are separate from the ItemIds rows.
        /// </summary>
        ICollection<ItemViewModel> IVerifiableTransaction.Items => Items;
    }
}
