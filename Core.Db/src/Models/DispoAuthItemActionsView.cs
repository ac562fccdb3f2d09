using System;

namespace Core.Db.Models
{
    /// <summary>
    /// Flat item action row with no key attribute; shape follows the query that fills it.
    /// </summary>
    public class DispoAuthItemActionsView
    {
        public long ItemId { get; set; }
        public long ActionId { get; set; }
        public long? SecondaryActionId { get; set; }
        public long TaskId { get; set; }
        public System.DateTime? DisposeAfterDate { get; set; }
    }
}
