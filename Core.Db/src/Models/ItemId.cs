using Toolbelt.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{

    /// <summary>
    /// Table Structure for ItemIds holding all ItemIds
    /// </summary>
    public class ItemId
    {
        /// <summary>
        /// Primary Key for the ItemId.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Unique Value of this item includes location and other valiadation to
        /// to provide a unique id.
        /// </summary>
        [Index(IsUnique = true)]
        public long Item_Id { get; set; }

        /// <summary>
        /// Many to one to Checkouts relationship.
        /// </summary>
        public ICollection<CheckOutItem> CheckOuts { get; set; }

        /// <summary>
        /// Many to one to Disposal relationship.
        /// </summary>
        public ICollection<DisposalItem> Disposals { get; set; }


        /// <summary>
        /// Many to one to Checkins relationship.
        /// </summary>
        public ICollection<CheckInItem> CheckIns { get; set; }

        /// <summary>
        /// Many to one to Transfer relationship.
        /// </summary>
        public ICollection<TransferItem> Transfers { get; set; }

        /// <summary>
        /// Many to one to Transitions relationship.
        /// </summary>
        public ICollection<Transition> Transitions { get; set; }

        /// <summary>
        /// Many to one to Move relationship.
        /// </summary>
        public ICollection<MoveItem> Moves { get; set; }

        /// <summary>
        /// Many to one to Assignment relationship.
        /// </summary>
        public ICollection<Assignment> Assignments { get; set; }

        /// <summary>
        /// Timestamp for when record was created.
        /// </summary>
        public DateTime? CreatedDateUtc { get; set; }
    }
}
