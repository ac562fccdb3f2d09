using System.Diagnostics;

namespace Core.Helpers.Querying.ES;

/// <summary>
/// Writes the elapsed time of each item search stage to the debug output.
/// </summary>
public class DefaultItemLogger
{
    public static DefaultItemLogger Logger { get; } = new DefaultItemLogger();

    public void InitialFilter(Stopwatch sw) => Write(nameof(InitialFilter), sw);
    public void PerformSearch(Stopwatch sw) => Write(nameof(PerformSearch), sw);
    public void Automapper(Stopwatch sw) => Write(nameof(Automapper), sw);

    private static void Write(string stage, Stopwatch sw) =>
        Debug.WriteLine($"### ITEM SEARCH {stage}: {sw.ElapsedMilliseconds} ms");
}
