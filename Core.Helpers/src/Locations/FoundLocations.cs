namespace Core.Helpers.Locations
{
    /// <summary>
    /// Typeahead results and whether they were found by barcode.
    /// </summary>
    public class FoundLocations
    {
        public IEnumerable<LocationTypeAdheadViewModel> Locations { get; set; } = new List<LocationTypeAdheadViewModel>();
        public bool IsFoundByBarcode { get; set; }
    }
}
