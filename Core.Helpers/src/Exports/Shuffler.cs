using System.Runtime.InteropServices;

namespace Core.Helpers.Exports
{
    /// <summary>
    /// Shuffles lists in place.
    /// </summary>
    public static class Shuffler
    {
        public static void Shuffle<T>(List<T> list)
        {
            Random.Shared.Shuffle(CollectionsMarshal.AsSpan(list));
        }
    }
}
