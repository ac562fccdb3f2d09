namespace Core.Helpers.Graphs
{
    /// <summary>
    /// Builds the dashboard graph data of an organization.
    /// </summary>
    public interface IGraphHelper
    {
    }
}
