namespace Core.Helpers.Exports
{
    /// <summary>
    /// Shuffles lists in place.
    /// </summary>
    public static class Shuffler
    {
        /// <summary>
        /// Fisher-Yates shuffle using Random.Shared.
        /// </summary>
        public static void Shuffle<T>(List<T> list)
        {
            for (var i = list.Count - 1; i > 0; i--)
            {
                var j = Random.Shared.Next(i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
