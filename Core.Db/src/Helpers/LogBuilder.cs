/*
 * Mutable holder for building text in memory. It has an optional file name and line and file
 * counters that the caller keeps up to date. Both constructors create the StringBuilder.
 */
using System.Text;

namespace Core.Db.Helpers;

public class LogBuilder
{
    public string? FileName { get; set; }
    public StringBuilder StringBuilder { get; set; }
    public int LineIndex { get; set; }
    public int FileIndex { get; set; }

    public LogBuilder()
    {
        StringBuilder = new StringBuilder();
    }
    public LogBuilder(string fileName)
    {
        StringBuilder = new StringBuilder();
        FileName = fileName;
    }
}
