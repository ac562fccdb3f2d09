/*
 * Barcode record linking a value, ValueLC and a barcode type id to an entity id.
 */
namespace Core.Db.Mongo
{
    public class BarcodeViewModel
    {
        public long Id { get; set; }
        public long EntityId { get; set; }
        public string Value { get; set; }
        public string ValueLC { get; set; }
        public long BarcodeTypeId { get; set; }
    }  
}
