using AutoMapper;
using Core.Db;
using Core.Db.ElasticSearch;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Mongo;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using MongoDB.Bson;
using Stubs.Elasticsearch;
using Stubs.Sqlite;
using Xunit;

namespace Backend.Tests;

public class CoreDbJobTests
{
    [Fact]
    public void GetLocationsWhereUserIsOrgAdmin_GivesLocationsOfEveryOfficeOfTheGivenOrganizations()
    {
        using var db = SqliteTrackerContext.Create();
        var (org, office) = TrackerContextTests.AddOrganization(db);
        var (_, office2) = TrackerContextTests.AddOrganization(db, "Org2");
        // The Annex office belongs to the first organization, so its location counts. office2
        // belongs to Org2, so its location is left out.
        var locations = new[] { office, new Office { Name = "Annex", OrganizationId = org.Id, Active = true }, office2 }
            .Select(o => new Location { Name = "Shelf", Office = o, Active = true }).ToList();
        db.Locations.AddRange(locations);
        db.SaveChangesNoHistory();

        Assert.Equal(new[] { locations[0].Id, locations[1].Id }, db.GetLocationsWhereUserIsOrgAdminIQueryble(new[] { org.Id }).OrderBy(i => i));
        // An empty organization list gives no locations.
        Assert.Empty(db.GetLocationsWhereUserIsOrgAdminIQueryble(new long[0]));
    }

    [Fact]
    public void MigrationsHelper_SeedsEachDefaultTaskTypeOncePerOrganizationAndLinksSubtypesByName()
    {
        // The provider name only selects how the SQL is generated. Nothing connects to a database.
        var builder = new MigrationBuilder("Microsoft.EntityFrameworkCore.SqlServer");
        MigrationsHelper.SeedTaskTypes(builder);
        MigrationsHelper.SeedTaskSubTypes(builder);
        // Each default type and subtype yields a single SQL operation that covers every
        // organization.
        Assert.Equal(TaskType.GetDefaultTaskTypes().Count + TaskSubType.GetDefaultTaskSubTypes().Count, builder.Operations.Count);

        using var c = new SqliteConnection("DataSource=:memory:");
        c.Open();
        long Run(string sql)
        {
            using var command = c.CreateCommand();
            command.CommandText = sql;
            // ExecuteScalar gives null when a statement returns no row, and SQLite integers come
            // back as long, so the cast holds.
            return (long)(command.ExecuteScalar() ?? 0L);
        }
        // SQLite accepts columns without a declared type.
        Run("""
            CREATE TABLE Organizations(Id INTEGER PRIMARY KEY); INSERT INTO Organizations VALUES (1), (2);
            CREATE TABLE TaskTypes(Id INTEGER PRIMARY KEY, Name, IsActionAllowed, OrganizationId);
            CREATE TABLE TaskSubTypes(Id INTEGER PRIMARY KEY, Name, OrganizationId, TaskTypeId);
            """);
        // Every operation runs twice. Twelve types over two organizations after both passes shows
        // that the second pass inserted nothing.
        foreach (var operation in builder.Operations.Concat(builder.Operations).Cast<SqlOperation>())
            Run(operation.Sql);

        Assert.Equal(12, Run("SELECT COUNT(*) FROM TaskTypes"));
        Assert.Equal(2, Run("SELECT COUNT(*) FROM TaskTypes WHERE IsActionAllowed = 1 AND Name = 'Error Correction'"));
        Assert.Equal(10, Run("SELECT COUNT(*) FROM TaskSubTypes"));
        // Documentation links to Error Correction inside the same organization, once per
        // organization, which gives 2.
        Assert.Equal(2, Run("""
            SELECT COUNT(*) FROM TaskSubTypes s JOIN TaskTypes t ON t.Id = s.TaskTypeId AND t.OrganizationId = s.OrganizationId
            WHERE s.Name = 'Documentation' AND t.Name = 'Error Correction'
            """));
    }

    [Fact]
    public async Task NoteEsUpdateHelper_IndexesNotesByTheirIdAndMovesThemByQueryOnTheNotesIndex()
    {
        using var es = new ElasticsearchStandIn().Start();
        es.CreateIndex("people", StandInElasticSearchConfig.PeopleIndexBody);
        var helper = new NoteEsUpdateHelper(new StandInElasticSearchConfig(es.Uri), new MapperConfiguration(_ => { }).CreateMapper());

        await helper.AddDocAsync(new NoteViewModelES { Id = "item-note-3", EntityId = 5, NoteType = NoteTypeEnum.Items });
        // The note keeps its id, item-note-3. Moving it from entity 5 to 6 is sent as an
        // update-by-query on the notes index.
        await helper.UpdateEntityId(5, 6, NoteTypeEnum.Items);

        Assert.True((await helper.GetESClient().GetAsync<NoteViewModelES>("item-note-3")).Found);
        Assert.Contains(es.Requests, r => r.StartsWith("POST /notes/_update_by_query"));
    }

    private record MongoConfig(string MongoUri, string MongoDatabase, string MongoLogDatabase) : IMongoConfig, IMongoLogConfig;

    [Fact]
    public void MongoFactories_HandOutCollectionsOfTheConfiguredDatabasesWithoutConnecting()
    {
        // Nothing listens on port 1. The MongoDB driver connects only when an operation runs, so
        // handing out collections still works.
        var config = new MongoConfig("mongodb://127.0.0.1:1", "tracker", "trackerlogs");
        var factory = new MongoFactory(config);

        Assert.Equal("tracker.items", factory.GetCollection<BsonDocument>("items").CollectionNamespace.FullName);
        Assert.Equal("trackerlogs.audit", factory.GetLogCollection<BsonDocument>("audit").CollectionNamespace.FullName);
        Assert.Equal("trackerlogs.audit", new MongoLogFactory(config).GetCollection<BsonDocument>("audit").CollectionNamespace.FullName);
        // A whitespace log database name makes GetLogCollection throw NullReferenceException
        // instead of naming a database.
        Assert.Throws<NullReferenceException>(() => new MongoFactory(config with { MongoLogDatabase = " " }).GetLogCollection<BsonDocument>("audit"));
    }
}
