using Core.Db;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Backend.Tests;

/// <summary>
/// TrackerContext on an in-memory SQLite connection, the stand-in for SQL Server. SQL Server fills
/// the identity and computed columns that are not keys (Guid, CreateDateTime, TimeStamp) through
/// the defaults of the real schema; here the same columns get SQLite defaults. SQLite cannot
/// compare DateTimeOffset values, so they are stored as EF Core's binary (UTC ordered) form.
/// </summary>
public class SqliteTrackerContext : TrackerContext
{
    public SqliteTrackerContext(DbContextOptions<TrackerContext> options) : base(options)
    {
    }

    public static SqliteTrackerContext Create(SqliteConnection connection = null)
    {
        if (connection == null)
        {
            connection = new SqliteConnection("DataSource=:memory:");
            connection.Open();
        }
        var options = new DbContextOptionsBuilder<TrackerContext>().UseSqlite(connection).Options;
        var db = new SqliteTrackerContext(options);
        db.Database.EnsureCreated();
        return db;
    }

    /// <summary>
    /// A factory like the one the host hands to the helpers: each call gives a new context on the
    /// same database.
    /// </summary>
    public static Func<TrackerContext> Factory(SqliteConnection connection) => () => Create(connection);

    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        base.ConfigureConventions(configurationBuilder);
        configurationBuilder.Properties<DateTimeOffset>().HaveConversion<DateTimeOffsetToBinaryConverter>();
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);
        foreach (var property in modelBuilder.Model.GetEntityTypes().SelectMany(e => e.GetProperties()))
        {
            if (property.ValueGenerated == ValueGenerated.Never || property.IsPrimaryKey() || property.GetDefaultValueSql() != null)
                continue;
            var type = Nullable.GetUnderlyingType(property.ClrType) ?? property.ClrType;
            if (type == typeof(Guid))
                property.SetDefaultValueSql("(upper(hex(randomblob(16))))");
            else if (type == typeof(DateTime))
                property.SetDefaultValueSql("CURRENT_TIMESTAMP");
            else if (type.IsPrimitive || type == typeof(DateTimeOffset))
                property.SetDefaultValueSql("0");
        }
    }
}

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
