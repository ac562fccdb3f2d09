namespace Core.Helpers.Locations
{
    /// <summary>
    /// Typeahead search over an office's locations.
    /// </summary>
    public interface ILocationTypeAheadHelper
    {
        Task<FoundLocations> GetOfficeLocations(string search, long officeId, bool containersOnly, bool accessibleOnly, long userId, bool isAdmin, bool isOrgAdmin, long organizationId);
        Task<long> GetItemCountInLocation(long locationId);
    }
}
