/*
 * Holds the fields shared by transfers. These include the from and to people with their stored
 * names, an optional witness, notes, a date, an organization, an office and the user who made the
 * transfer. It keeps two item collections: unmapped view models for callers, and persisted
 * TransferItem rows that join a transfer to items.
 */
using Core.Db.Mongo;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public abstract class TransferBase
    {
        public TransferBase()
        {
            Items = new List<ItemViewModel>();
        }

        /// <summary>
        /// The key is not generated at this level, and subclasses may override that.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public virtual long Id { get; set; }

        [EntityRef]
        [Required(ErrorMessage = "Person an item(s) being transferred from required")]
        public long TransferredFromId { get; set; }

        [MaxLength(450)]
        public string TransferredFromName { get; set; }

        [EntityRef]
        [Required(ErrorMessage = "Person an item(s) being transferred to required")]
        public long TransferredToId { get; set; }

        /// <summary>
        /// Unlike TransferredFromName, this name has no length cap.
        /// </summary>
        public string TransferredToName { get; set; }

        public long? WitnessId { get; set; }

        [ForeignKey("WitnessId")]
        public User Witness { get; set; }

        public string Notes { get; set; }

        public DateTimeOffset Date { get; set; }

        public long OrganizationId { get; set; }

        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }

        public long OfficeId { get; set; }
        [ForeignKey("OfficeId")]

        public Office Office { get; set; }

        public long TransferredById { get; set; }

        [ForeignKey("TransferredById")]
        public User TransferredBy { get; set; }

        /// <summary>
        /// This list is not stored. Nothing here keeps it in step with ItemIds, which holds the
        /// persisted links.
        /// </summary>
        [NotMapped]
        public ICollection<ItemViewModel> Items { get; set; }

        /// <summary>
        /// The list starts empty, so counting it works on a new object.
        /// </summary>
        public ICollection<TransferItem> ItemIds { get; set; } = new List<TransferItem>();
    }

    /// <summary>
    /// A link row tying one transfer to one item; the item id comes from TransactionItem.
    /// </summary>
    public class TransferItem : TransactionItem
    {
        public long TransferId { get; set; }

        [ForeignKey("TransferId")]
        public Transfer Transfer { get; set; }
    }
}
