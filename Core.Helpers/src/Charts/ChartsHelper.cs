namespace Core.Helpers.Charts
{
    /// <summary>
    /// Gives the slices of a dashboard chart their colours.
    /// </summary>
    public class ChartsHelper : IChartsHelper
    {
        /// <summary>
        /// One colour for each of the at most six slices a chart shows.
        /// </summary>
        private static readonly string[] Palette = { "#4E79A7", "#F28E2B", "#E15759", "#76B7B2", "#59A14F", "#EDC948" };

        /// <summary>
        /// Colours the slices in order, starting again after the sixth.
        /// </summary>
        public void SetColors(List<ItemsByCategory> items)
        {
            for (var i = 0; i < items.Count; i++)
            {
                items[i].Color = Palette[i % Palette.Length];
            }
        }
    }
}
