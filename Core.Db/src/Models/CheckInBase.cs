using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Core.Db.Mongo;

namespace Core.Db.Models
{
    /// <summary>
    /// Fields shared by a check-in and its history rows.
    /// </summary>
    public abstract class CheckInBase
    {
        public CheckInBase()
        {
            Items = new List<ItemViewModel>();
        }

        /// <summary>
        /// Not generated here, so history rows can hold the original check-in id.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public virtual long Id { get; set; }

        /// <summary>
        /// reference to person who is returning the item
        /// </summary>
        [EntityRef]
        [Required(ErrorMessage = "Person returning the item is required.")]
        public long ReturnedById { get; set; }

        /// <summary>
        /// Stored name of the returner alongside the reference.
        /// </summary>
        public string ReturnedByName { get; set; }

        /// <summary>
        /// reference to user checking in the item (who is in our system)
        /// </summary>
        public long CheckedInById { get; set; }

        [ForeignKey("CheckedInById")]
        public User CheckedInBy { get; set; }

        /// <summary>
        /// reference to a location where this item is supposed to be placed when checked-in
        /// </summary>
        public long LocationId { get; set; }

        [ForeignKey("LocationId")]
        public Location Location { get; set; }

        /// <summary>
        /// Location path stored as text with the transaction rather than rebuilt from LocationId.
        /// </summary>
        public string LocationFullPath { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// reference to a 2nd user to check in between
        /// </summary>
        public long? WitnessId { get; set; }

        [ForeignKey("WitnessId")]
        public User Witness { get; set; }

        /// <summary>
        /// Date of the transaction itself, apart from the row's creation time.
        /// </summary>
        public DateTimeOffset Date { get; set; }

        public long OrganizationId { get; set; }

        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }

        /// <summary>
        /// Null when the items did not come from another organization.
        /// </summary>
        public long? SourceOrganizationId { get; set; }

        [ForeignKey("SourceOrganizationId")]
        public Organization SourceOrganization { get; set; }

        public long OfficeId { get; set; }

        [ForeignKey("OfficeId")]
        public Office Office { get; set; }

        /// <summary>
        /// Not stored; filled in for display and request handling.
        /// </summary>
        [NotMapped]
        public ICollection<ItemViewModel> Items { get; set; }
    }
}
