/*
 * Barcode entities. The generic Barcode<T> holds an id, the barcode Value, a BarcodeType and an
 * EntityId foreign key to a T. BarcodeWithOrg adds an optional organization, and BarcodeItem and
 * BarcodeLocation specialise the entity type to ItemViewModel and Location. BarcodeType names a
 * kind of barcode and keeps its Settings as a string.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Core.Db.Mongo;

namespace Core.Db.Models
{
    public class BarcodeWithOrg<T> : Barcode<T>
    {
        public long? OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }
    }

    public class BarcodeItem : BarcodeWithOrg<ItemViewModel>
    {
        public long EntityId { get; set; }

        /// <summary>
        /// This override is NotMapped, so ItemViewModel is not treated as a navigation here and
        /// only EntityId links the row to its item.
        /// </summary>
        [NotMapped]
        public override ItemViewModel Entity { get; set; }
    }

    public class BarcodeLocation : Barcode<Location>
    {
        public long EntityId { get; set; }

        /// <summary>
        /// Entity and EntityId here hide the base members instead of overriding them, so code that
        /// holds a Barcode&lt;Location&gt; reference reads the base properties.
        /// </summary>
        [ForeignKey("EntityId")]
        public Location Entity { get; set; }
    }

    public class Barcode<T>
    {
        [Key]
        public long Id { get; set; }
        public long EntityId { get; set; }
        [ForeignKey("EntityId")]
        public virtual T Entity { get; set; }
        public string Value { get; set; }
        public long BarcodeTypeId { get; set; }
        [ForeignKey("BarcodeTypeId")]
        public BarcodeType BarcodeType { get; set; }
    }

    public class BarcodeType
    {
        [Key]
        public long Id { get; set; }
        public string Name { get; set; }
        public string Settings { get; set; }
    }
}
