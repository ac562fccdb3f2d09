using Core.Db;
using Microsoft.Data.Sqlite;
using Stubs.Sqlite;

namespace Backend.Tests;

/// <summary>
/// Base of the test classes that share one in-memory SQLite database per test.
/// </summary>
public abstract class SqliteTests : IDisposable
{
    protected readonly SqliteConnection connection = new("DataSource=:memory:");
    protected readonly Func<TrackerContext> dbFactory;

    protected SqliteTests()
    {
        connection.Open();
        dbFactory = SqliteTrackerContext.Factory(connection);
    }

    public void Dispose() => connection.Dispose();
}
