/*
 * Shared fields of a check-out: the person taking the items, the user recording it, an optional
 * witness, a required reason, notes, the date and expected return date, the source and optional
 * destination organizations, the office, and an unmapped list of item view models. CheckOut builds
 * its stored transaction on these fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Core.Db.Mongo;

namespace Core.Db.Models
{
    public abstract class CheckOutBase
    {
        /// <summary>
        /// Items starts as an empty list, so callers can add to it without a null check. Because it
        /// is NotMapped, it is never loaded from or saved to the database.
        /// </summary>
        public CheckOutBase()
        {
            Items = new List<ItemViewModel>();
        }

        /// <summary>
        /// Not generated by the database at this level; CheckOut overrides it as an identity
        /// column.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public virtual long Id { get; set; }

        /// <summary>
        ///     reference to person who is taking item out
        /// </summary>
        [EntityRef]
        [Required(ErrorMessage = "Person taking the item.")]
        public long TakenById { get; set; }

        /// <summary>
        /// Stored name text kept next to TakenById; nothing in this class keeps the two in step.
        /// </summary>
        public string TakenByName { get; set; }

        /// <summary>
        ///     reference to user checking out the item (who is in our system)
        /// </summary>
        [Required(ErrorMessage = "User checking the item out is required.")]
        public long CheckedOutById { get; set; }

        [ForeignKey("CheckedOutById")]
        public User CheckedOutBy { get; set; }

        /// <summary>
        ///     reference to a 2nd user in between
        /// </summary>
        public long? WitnessId { get; set; }

        [ForeignKey("WitnessId")]
        public User Witness { get; set; }

        [Required(ErrorMessage = "Must provide a reason to check out an item.")]
        public long ReasonId { get; set; }

        /// <summary>
        /// Reason, CheckedOutBy, Witness, Organization, DestinationOrganization and Office are
        /// navigations, each bound by ForeignKey to the id property declared just above it.
        /// </summary>
        [ForeignKey("ReasonId")]
        public CheckOutReason Reason { get; set; }

        public string Notes { get; set; }

        public DateTimeOffset? ExpectedReturnDate { get; set; } //nullable

        public DateTimeOffset Date { get; set; }

        public long OrganizationId { get; set; }

        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }

        public long? DestinationOrganizationId { get; set; } //nullable

        [ForeignKey("DestinationOrganizationId")]
        public Organization DestinationOrganization { get; set; }

        public long OfficeId { get; set; }

        [ForeignKey("OfficeId")]
        public Office Office { get; set; }

        [NotMapped]
        public ICollection<ItemViewModel> Items { get; set; }
    }
}
