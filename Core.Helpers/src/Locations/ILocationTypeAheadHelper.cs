namespace Core.Helpers.Locations
{
    /// <summary>
    /// Typeahead search over an office's locations.
    /// </summary>
    public interface ILocationTypeAheadHelper
    {
    }
}
