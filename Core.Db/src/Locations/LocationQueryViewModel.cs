namespace Core.Helpers.Locations
{
    /// <summary>
    /// One row of the location typeahead queries (TrackerContext.LocationQueryView, read with raw SQL).
    /// It lives in Core.Db because TrackerContext holds its DbSet; Core.Helpers reads it under this
    /// namespace.
    /// </summary>
    public class LocationQueryViewModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Lineage { get; set; }
        public Guid Barcode { get; set; }
        public bool Active { get; set; }
        public bool IsContainer { get; set; }
        public bool CanStoreHere { get; set; }
    }
}
