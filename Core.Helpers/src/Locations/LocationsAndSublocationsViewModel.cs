/*
 * Describes locations found under an audit root, with a comparer that treats two entries as equal
 * when their Ids match, whatever their other fields hold.
 */
namespace Core.Helpers.Locations
{
    /// <summary>
    /// A location under an audit root, with its parent's name.
    /// </summary>
    public class LocationsAndSublocationsViewModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Barcode { get; set; }
        public string LegacyBarcode { get; set; }
        public string ParentLocation { get; set; }
        public bool IsContainer { get; set; }
    }

    /// <summary>
    /// Compares LocationsAndSublocationsViewModel by Id.
    /// </summary>
    public class DistinctLocationsAndSublocationsViewModelComparer : IEqualityComparer<LocationsAndSublocationsViewModel>
    {
        public bool Equals(LocationsAndSublocationsViewModel x, LocationsAndSublocationsViewModel y)
        {
            // Two nulls, or the same instance, are equal before any Id is read.
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;
            return x.Id == y.Id;
        }

        /// <summary>
        /// Hashes Id alone to agree with Equals; a null obj throws here.
        /// </summary>
        public int GetHashCode(LocationsAndSublocationsViewModel obj) => obj.Id.GetHashCode();
    }
}
