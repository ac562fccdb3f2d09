/*
 * Holds one location returned by the typeahead, with its lineage, display path, barcode, activity
 * and storage flags, and a count.
 */
namespace Core.Helpers.Locations
{
    /// <summary>
    /// One location typeahead result.
    /// </summary>
    public class LocationTypeAdheadViewModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Lineage { get; set; }
        public string Path { get; set; }
        public Guid Barcode { get; set; }
        public bool Active { get; set; }
        public bool IsContainer { get; set; }
        public bool CanStoreHere { get; set; }
        public long Count { get; set; }
    }
}
