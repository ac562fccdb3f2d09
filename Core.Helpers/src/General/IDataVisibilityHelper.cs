namespace Core.Helpers.General;

/// <summary>
/// Row ids of the data visibility values.
/// </summary>
public interface IDataVisibilityHelper
{
}
