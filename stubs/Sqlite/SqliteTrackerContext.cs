// Stand-in for SQL Server: TrackerContext on EF Core's SQLite provider, with the SQLite form of the
// stored procedure a job needs (GetNextOrgItemHistoryIdWithIncrement behind GetNextOrgItemHistoryId).
using Core.Db;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Stubs.Sqlite;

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

    /// <summary>
    /// The procedure GetNextOrgItemHistoryIdWithIncrement: reserves itemCount numbers of the
    /// organization's item history counter and returns the first of them (the value before the
    /// increment).
    /// </summary>
    public override async Task<long> GetNextOrgItemHistoryId(long orgId, long itemCount)
    {
        var organization = await Organizations.SingleAsync(o => o.Id == orgId);
        var first = organization.NextOrgItemHistoryId;
        organization.NextOrgItemHistoryId += itemCount;
        await SaveChangesNoHistoryAsync();
        return first;
    }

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
