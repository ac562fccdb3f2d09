namespace Core.Helpers.Charts
{
    /// <summary>
    /// Chart presentation helpers.
    /// </summary>
    public interface IChartsHelper
    {
        void SetColors(List<ItemsByCategory> items);
    }
}
