/*
 * Emits SQL seed statements inside Entity Framework migrations and creates MongoDB indexes outside
 * them. Each seed method writes one INSERT ... SELECT for each default entry, aimed at every row
 * of Organizations. A LEFT JOIN on existing rows plus an IS NULL test skips organizations that
 * already have the entry, so running the statements again adds no duplicates. Sub-type rows are
 * inserted only where the parent task type already exists, so SeedTaskTypes has to have run first.
 * The Mongo path reads its connection settings from appsettings files and builds a new client on
 * each call.
 */
using Core.Db.Models;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.Configuration;
using MongoDB.Bson;
using MongoDB.Driver;
using Newtonsoft.Json;

namespace Core.Db.Helpers;

public class MigrationsHelper
{
    public static void SeedTaskTypes(MigrationBuilder migrationBuilder)
    {
        var taskTypes = TaskType.GetDefaultTaskTypes();
        foreach (var item in taskTypes)
        {
            // Single quotes are doubled so the name can be embedded as a T-SQL string literal. A
            // null Name interpolates as an empty string, which gives the literal ''.
            var name = item.Name?.Replace("'", "''");
            // With organizations 1 and 2, where only 2 already has a task type of this name, the
            // LEFT JOIN leaves t.[OrganizationId] NULL only for 1. Exactly one row is then
            // inserted, with IsActionAllowed rendered as 1 or 0.
            migrationBuilder
            .Sql(
            //sql
            $$"""

                    INSERT INTO 
                        [TaskTypes] ([Name], [IsActionAllowed], [OrganizationId])
                    SELECT 
                       '{{name}}',
                        {{(item.IsActionAllowed ? 1 : 0)}},
                        o.[Id]
                    FROM 
                        [Organizations] o

                        LEFT JOIN (SELECT 
                                       [OrganizationId] 
                                   FROM 
                                       [TaskTypes] 
                                   WHERE 
                                       [Name] LIKE '{{name}}') t
                        ON (o.[Id] = t.[OrganizationId])
                    WHERE
                        t.[OrganizationId] IS NULL

                """);
        }
    }

    public static void SeedTaskSubTypes(MigrationBuilder migrationBuilder)
    {
        var taskSubTypes = TaskSubType.GetDefaultTaskSubTypes();
        foreach (var item in taskSubTypes)
        {
            // Key is the sub-type's own name and Value is the name of the parent task type it
            // belongs to. Both are quote-escaped.
            var key = item.Key?.Replace("'", "''");
            var value = item.Value?.Replace("'", "''");
            // The inner JOIN keeps only organizations that have the parent task type and supplies
            // its Id. The LEFT JOIN then drops organizations that already have a sub-type with
            // this exact name, whatever its TaskTypeId.
            migrationBuilder.Sql(
            $$"""

                    INSERT INTO 
                        [TaskSubTypes] ([Name], [OrganizationId], [TaskTypeId])
                    SELECT 
                       '{{key}}',
                        o.[Id],
                        t.[Id]
                    FROM 
                        [Organizations] o

                         JOIN (SELECT 
                                    [Id],
                                    [OrganizationId]
                               FROM 
                                    [TaskTypes] 
                               WHERE 
                                    [Name] LIKE '{{value}}') t
                        ON (o.[Id] = t.[OrganizationId])

                        LEFT JOIN (SELECT 
                                        [OrganizationId]
                                   FROM 
                                        [TaskSubTypes] 
                                   WHERE 
                                        [Name] = '{{key}}') s
                        ON (s.[OrganizationId] = o.[Id])
                    WHERE
                        s.[OrganizationId] IS NULL

                """);
        }
    }

    public static void SeedTaskActions(MigrationBuilder migrationBuilder)
    {
        var taskActions = TaskAction.GetDefaultTaskActions();

        foreach (var item in taskActions)
        {
            var name = item.Name?.Replace("'", "''");
            // Same per-organization insert-if-absent pattern as the task type seed, keyed on the
            // action name.
            migrationBuilder
            .Sql(
            $$"""

                    INSERT INTO 
                        [TaskActions] ([Name], [OrganizationId])
                    SELECT 
                       '{{name}}',
                        o.[Id]
                    FROM 
                        [Organizations] o

                        LEFT JOIN (SELECT 
                                       [OrganizationId] 
                                   FROM 
                                       [TaskActions] 
                                   WHERE 
                                       [Name] LIKE '{{name}}') t
                        ON (o.[Id] = t.[OrganizationId])
                    WHERE
                        t.[OrganizationId] IS NULL

                """);
        }
    }

    /// <summary>
    /// Gives each organization a template for its task type named 'Other', unless a template for
    /// that organization and type pair already exists.
    /// </summary>
    public static void SeedTaskTemplates(MigrationBuilder migrationBuilder)
    {
        //sql
        migrationBuilder
            .Sql(
            """

                INSERT INTO 
                    [TaskTemplates] ([OrganizationId], [TaskTypeId])
                SELECT 
                    o.[Id],
                    t.[Id]
                FROM 
                    [Organizations] o

                    LEFT JOIN (SELECT
                                    [Id],
                                    [OrganizationId] 
                                FROM 
                                    [TaskTypes] 
                                WHERE 
                                    [Name] LIKE 'Other') t
                    ON (o.[Id] = t.[OrganizationId])

                    LEFT JOIN [TaskTemplates] tt
                    ON (tt.[OrganizationId] = o.[Id] AND tt.[TaskTypeId] = t.[Id])
                WHERE
                    tt.[OrganizationId] IS NULL

            """);
    }

    /// <summary>
    /// Creates a single-field ascending index on the items and/or cases collection. A null or blank
    /// field name skips that collection. In MongoDB, creating an index identical to an existing one
    /// is a no-op, so repeated calls add nothing.
    /// </summary>
    public static async Task AddMongoIndexes(string? itemsIndex = null, string? casesIndex = null)
    {
        var mongoDatabase = GetMongoDatabase();
        var mongoItems = mongoDatabase.GetCollection<BsonDocument>("items");
        var mongoCases = mongoDatabase.GetCollection<BsonDocument>("cases");

        if (!String.IsNullOrWhiteSpace(itemsIndex))
        {
            var indexKey = Builders<BsonDocument>.IndexKeys.Ascending(itemsIndex);
            await mongoItems.Indexes.CreateOneAsync(new CreateIndexModel<BsonDocument>(indexKey));
        }

        if (!String.IsNullOrWhiteSpace(casesIndex))
        {
            var indexKey = Builders<BsonDocument>.IndexKeys.Ascending(casesIndex);
            await mongoCases.Indexes.CreateOneAsync(new CreateIndexModel<BsonDocument>(indexKey));
        }
    }

    private static IMongoDatabase GetMongoDatabase()
    {
        var mongoParameters = GetMongoParameters();
        // Item1 is the connection string and Item2 the database name.
        var mongoClient = new MongoClient(mongoParameters.Item1);

        return mongoClient.GetDatabase(mongoParameters.Item2);
    }

    private static (string, string) GetMongoParameters()
    {
        // appsettings.{environment}.json is layered over appsettings.json, so its keys win. Both
        // files are optional, so a missing file is ignored rather than raising an error.
        var environment = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");
        var builder = new ConfigurationBuilder()
            .AddJsonFile("appsettings.json", true, true)
            .AddJsonFile($"appsettings.{environment}.json", true, true);

        var config = builder.Build();
        // A missing Mongo:MongoUri or Mongo:MongoDatabase key yields null here.
        var mongoConnectionString = config
                                .GetSection("Mongo")
                                .GetSection("MongoUri").Value;

        var mongoDatabaseName = config
                      .GetSection("Mongo")
                      .GetSection("MongoDatabase").Value;
        return (mongoConnectionString, mongoDatabaseName);
    }
}
