using Core.Db.Models;

namespace Core.Helpers.General;

/// <summary>
/// Row ids of the data visibility values.
/// </summary>
public interface IDataVisibilityHelper
{
    Task<long> GetDatavisibilityId(DataVisibility visibility);
}
