namespace Core.Db.Models
{
    /// <summary>
    /// An extra barcode of an item in a random audit.
    /// </summary>
    public class RandomAuditItemExtraBarcode
    {
        public long Id { get; set; }
        public long RandomAuditItemId { get; set; }
    }
}
