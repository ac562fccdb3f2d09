/*
 * Tests license cleanup, language template choice, lookup-by-name helpers, time-zone conversion
 * and DataCache against the fresh SQLite database from SqliteTests. The DataCache tests also use
 * an in-memory Mongo stub. Rows are seeded in a short-lived context that is disposed before the
 * helper runs, so each helper reads through its own contexts. NewDataCache builds the default
 * cache; one test instead builds DataCache by hand over a distributed-cache strategy and the JSON
 * converter.
 */
using Core.Db;
using Core.Db.Models;
using Core.Helpers.Automapper;
using Core.Helpers.Enums;
using Core.Helpers.General;
using Core.Helpers.LanguageTemplate;
using Core.Helpers.License_Manager;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using MongoDB.Bson;
using Stubs.Mongo;
using Xunit;

namespace Backend.Tests;

public class SharedLayerTests : SqliteTests
{
    /// <summary>
    /// Without a Mongo stub the cache gets a new empty one.
    /// </summary>
    private DataCache NewDataCache(InMemoryMongoFactory mongo = null) =>
        ItemMongoFixture.HostDataCache(dbFactory, mongo ?? new InMemoryMongoFactory());

    [Fact]
    public async Task LicenseManager_RemovesIdleUsagesAndLogsTheirUsersOut()
    {
        using (var db = dbFactory())
        {
            var (org, office) = TrackerContextTests.AddOrganization(db);
            // With Timeout 20 and Idle 10, a usage last active 31 minutes ago is removed while one
            // at 25 minutes is kept.
            org.Timeout = 20;
            org.Idle = 10;
            var idle = TrackerContextTests.NewUser(org, office, "idle");
            var active = TrackerContextTests.NewUser(org, office, "active");
            idle.IsLoggedIn = active.IsLoggedIn = true;
            db.Users.AddRange(idle, active);
            db.SaveChangesNoHistory();
            db.CurrentLicenseUsages.AddRange(
                new CurrentLicenseUsage { UserId = idle.Id, OrganizationId = org.Id, OfficeId = office.Id, LastActivity = DateTime.Now.AddMinutes(-31) },
                new CurrentLicenseUsage { UserId = active.Id, OrganizationId = org.Id, OfficeId = office.Id, LastActivity = DateTime.Now.AddMinutes(-25) });
            db.SaveChangesNoHistory();
        }

        // The idle user's usage row is deleted and that user's IsLoggedIn is cleared; the active
        // user keeps both.
        await new LicenseManager(dbFactory).CleanExpiredLicenses(1);

        using var check = dbFactory();
        Assert.Equal("active", check.CurrentLicenseUsages.Include(u => u.User).Single().User.UserName);
        Assert.False(check.Users.Single(u => u.UserName == "idle").IsLoggedIn);
        Assert.True(check.Users.Single(u => u.UserName == "active").IsLoggedIn);
    }

    [Fact]
    public async Task LanguageTemplateHelper_PrefersTheUsersActiveTemplateThenTheDefault()
    {
        long userId, userTemplate, defaultTemplate;
        using (var db = dbFactory())
        {
            var (org, office) = TrackerContextTests.AddOrganization(db);
            var templates = Enumerable.Range(0, 3).Select(_ => new LanguageTemplate()).ToList();
            db.LanguageTemplates.AddRange(templates);
            db.SaveChangesNoHistory();
            // Template 2 is active, template 0 is active and the default, and template 1 is
            // inactive.
            var rows = new[]
            {
                new OrganizationLanguageTemplate { OrganizationId = org.Id, LanguageTemplateId = templates[2].Id, IsActive = true },
                new OrganizationLanguageTemplate { OrganizationId = org.Id, LanguageTemplateId = templates[0].Id, IsActive = true, IsDefault = true },
                new OrganizationLanguageTemplate { OrganizationId = org.Id, LanguageTemplateId = templates[1].Id, IsActive = false }
            };
            db.OrganizationLanguageTemplates.AddRange(rows);
            db.SaveChangesNoHistory();
            var user = TrackerContextTests.NewUser(org, office, "reader");
            user.LanguageTemplateId = templates[2].Id;
            db.Users.Add(user);
            db.SaveChangesNoHistory();
            (userId, userTemplate, defaultTemplate) = (user.Id, templates[2].Id, templates[0].Id);
        }

        var helper = new LanguageTemplateHelper(dbFactory);

        // The user's own active template comes before the organization default.
        Assert.Equal(userTemplate, await helper.CurrentLanguageTemplateId(userId, 1));
        Assert.Equal(defaultTemplate, await helper.CurrentLanguageTemplateId(null, 1));
        // With no user and an argument of 2, the helper throws a plain Exception instead of
        // returning an id.
        await Assert.ThrowsAsync<Exception>(() => helper.CurrentLanguageTemplateId(null, 2));
    }

    [Fact]
    public async Task DataVisibilityHelper_FindsTheRowNamedAfterTheValue()
    {
        using (var db = dbFactory())
        {
            db.DataVisibilityModels.AddRange(new DataVisibilityModel { Name = "Public" }, new DataVisibilityModel { Name = "OrganizationPrivate" });
            db.SaveChangesNoHistory();
        }

        // Id 2 is the second row inserted, the one whose name matches the enum member.
        Assert.Equal(2, await new DataVisibilityHelper(dbFactory).GetDatavisibilityId(DataVisibility.OrganizationPrivate));
    }

    [Fact]
    public void ItemStatusList_ResolvesTheThreeStatusIdsByName()
    {
        using (var db = dbFactory())
        {
            // The rows are inserted as Disposed, Checked In, Checked Out, so the ids are 1, 2 and
            // 3.
            db.Statuses.AddRange(new ItemStatus { Name = "Disposed" }, new ItemStatus { Name = "Checked In" }, new ItemStatus { Name = "Checked Out" });
            db.SaveChangesNoHistory();
        }

        var statuses = new ItemStatusList(dbFactory);

        // In is 2 and Out is 3, which shows the ids are found by name rather than by position.
        Assert.Equal((2L, 3L, 1L), (statuses.In, statuses.Out, statuses.Disposed));
    }

    [Fact]
    public void DateTimeHelper_ConvertsUtcToTheClientZoneOrFallsBackToTheOffset()
    {
        var helper = new DateTimeHelper();
        var utc = new DateTime(2026, 1, 15, 12, 0, 0, DateTimeKind.Utc);

        // Noon UTC is 7:00 in New York in winter, five hours behind.
        Assert.Equal(new DateTime(2026, 1, 15, 7, 0, 0), helper.ConvertUTCToLocalDateTime(utc, "America/New_York", 0).DateTime);
        // Six months later daylight time applies, four hours behind, so the result is 8:00.
        Assert.Equal(new DateTime(2026, 7, 15, 8, 0, 0), helper.ConvertUTCToLocalDateTime(utc.AddMonths(6), "America/New_York", 0).DateTime);
        // An unknown zone falls back to the offset in minutes: 12:00 plus 120 minutes gives 14:00.
        Assert.Equal(new DateTime(2026, 1, 15, 14, 0, 0), helper.ConvertUTCToLocalDateTime(utc, "Nowhere/Unknown", 120).DateTime);
    }

    [Fact]
    public void DataCache_ServesACachedLocationUntilTheOrganizationIsRefreshed()
    {
        long locationId;
        const long orgId = 7101;
        using (var db = dbFactory())
        {
            var org = new Organization { Id = orgId, Name = "Cached", Active = true };
            db.Organizations.Add(org);
            var office = new Office { Name = "Office", Organization = org, Active = true };
            var location = new Location { Name = "Shelf A", Office = office, Active = true };
            db.Locations.Add(location);
            db.SaveChangesNoHistory();
            locationId = location.Id;
        }
        var cache = NewDataCache();

        // The first read loads the organization's locations into the cache.
        Assert.Equal("Shelf A", cache.GetLocation(locationId, orgId).Name);
        using (var db = dbFactory())
        {
            db.Locations.Single().Name = "Shelf B";
            db.SaveChangesNoHistory();
        }
        // The rename in the database is not seen; the cached name is still served.
        Assert.Equal("Shelf A", cache.GetLocation(locationId, orgId).Name);

        // Reloads the organization's locations, so the next read sees the new name.
        cache.RefreshLocationCacheForOrg(orgId);
        Assert.Equal("Shelf B", cache.GetLocation(locationId, orgId).Name);
    }

    [Fact]
    public void DataCache_ReadsCaseAndPersonDocumentsFromMongo()
    {
        var mongo = new InMemoryMongoFactory();
        mongo.GetCollection<BsonDocument>("cases").InsertMany(new[]
        {
            new BsonDocument { { "_id", 8101L }, { "CaseNumber", "C-1" }, { "OffenseTypeId", 4L }, { "OffenseType", "Theft" }, { "CaseOfficerIds", new BsonArray { 3L } }, { "CaseOfficers", new BsonArray { "Ann Lee" } } },
            new BsonDocument { { "_id", 8102L }, { "CaseNumber", "C-2" }, { "OffenseTypeId", 5L } }
        });
        var guid = Guid.NewGuid();
        mongo.GetCollection<BsonDocument>("people").InsertOne(new BsonDocument { { "_id", 8201L }, { "Name", "Bo Stone" }, { "BusinessName", BsonNull.Value }, { "Guid", new BsonBinaryData(guid, GuidRepresentation.Standard) } });
        var cache = NewDataCache(mongo);

        // The case document is found by id 8101, and its offense and officer fields are copied
        // onto the result.
        var found = cache.GetCaseForItem(8101);
        Assert.Equal(("C-1", 4L, "Theft"), (found.CaseNumber, found.CaseOffenseTypeId, found.CaseOffenseType));
        Assert.Equal(new List<string> { "Ann Lee" }, found.CaseOfficers);

        // Only ids present in Mongo end up cached; 8202 has no document, so it reads back as null.
        cache.AddPersonCache(new List<long> { 8201, 8202 });
        var person = cache.ItemSearchPerson(8201);
        // BsonNull is read back as null, and the Guid stored in Standard representation comes back
        // equal.
        Assert.Equal(("Bo Stone", null, guid), (person.Name, person.BusinessName, person.Guid));
        Assert.Null(cache.ItemSearchPerson(8202));
    }

    [Fact]
    public async Task DataCache_OnTheDistributedStrategy_CachesLocationsPeopleGroupsAndItems()
    {
        long locationId, groupId, orgId;
        using (var db = dbFactory())
        {
            var (org, office) = TrackerContextTests.AddOrganization(db);
            var location = new Location { Name = "Shelf A", OfficeId = office.Id, Active = true };
            var group = new UserGroup { Name = "Night shift", OrganizationId = org.Id };
            db.AddRange(location, group);
            db.SaveChangesNoHistory();
            (locationId, groupId, orgId) = (location.Id, group.Id, org.Id);
        }
        var mongo = new InMemoryMongoFactory();
        mongo.GetCollection<BsonDocument>("people").InsertOne(new BsonDocument { { "_id", 8301L }, { "Name", "Cy Moss" }, { "BusinessName", BsonNull.Value }, { "Guid", new BsonBinaryData(Guid.NewGuid(), GuidRepresentation.Standard) } });
        var json = new JsonConverter(dbFactory);
        // The distributed strategy runs over an in-memory IDistributedCache and serializes through
        // the same JsonConverter the cache gets.
        var strategy = new DistributedDataCacheStrategy(new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions())), json, NullLogger<DistributedDataCacheStrategy>.Instance);
        var cache = new DataCache(dbFactory, mongo, json, strategy, NullLogger<DataCache>.Instance);

        Assert.Equal("Shelf A", cache.GetLocation(locationId, orgId).Name);
        Assert.Equal("Shelf A", cache.GetLocationDictionaryForOrg(orgId)[locationId].Name);

        cache.AddPersonCache(new List<long> { 8301 });
        Assert.Equal("Cy Moss", cache.ItemSearchPerson(8301).Name);

        Assert.Equal("Night shift", cache.GetUserGroupName(groupId, orgId));
        using (var db = dbFactory())
        {
            db.UserGroups.Single().Name = "Day shift";
            db.SaveChangesNoHistory();
        }
        // After invalidation the next read goes back to the database and picks up the rename.
        cache.InvalidateUserGroup(groupId, orgId);
        Assert.Equal("Day shift", cache.GetUserGroupName(groupId, orgId));

        await cache.SetCacheItem("report", new { Count = 3, Name = "Weekly" });
        // The stored object comes back as JSON text with camel-case property names.
        Assert.Equal("{\"count\":3,\"name\":\"Weekly\"}", await cache.GetCacheItem("report"));
    }
}
