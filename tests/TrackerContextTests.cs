/*
 * Provides the AddOrganization and NewUser builders that other test classes use for their
 * fixtures, and tests TrackerContext itself. SaveChanges with a user id writes user history rows
 * attributed to that id, and a model that fails validation throws and writes nothing. The
 * migration test generates a SQL Server script without connecting and checks that every migration
 * appears in id order.
 */
using System.ComponentModel.DataAnnotations;
using Core.Db;
using Core.Db.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Stubs.Sqlite;
using Xunit;

namespace Backend.Tests;

public class TrackerContextTests
{
    /// <summary>
    /// The organization is saved first so the office can take its generated id.
    /// </summary>
    internal static (Organization org, Office office) AddOrganization(TrackerContext db, string name = "Org")
    {
        var org = new Organization { Name = name, Active = true };
        db.Organizations.Add(org);
        db.SaveChangesNoHistory();
        var office = new Office { Name = name + " office", OrganizationId = org.Id, Active = true };
        db.Offices.Add(office);
        db.SaveChangesNoHistory();
        return (org, office);
    }

    /// <summary>
    /// The user is only built, not added to a context; callers add and save it themselves.
    /// </summary>
    internal static User NewUser(Organization org, Office office, string name) => new User
    {
        FirstName = name, LastName = "Tester", UserName = name, Email = name + "@example.org",
        OrganizationId = org.Id, OfficeId = office.Id, Active = true
    };

    [Fact]
    public async Task SaveChanges_WritesHistoryForNewUserAttributedToCaller()
    {
        using var db = SqliteTrackerContext.Create();
        var (org, office) = AddOrganization(db);
        var admin = NewUser(org, office, "admin");
        db.Users.Add(admin);
        // This plain async save writes no history row, as the Single call below requires.
        await db.SaveChangesAsync();

        var user = NewUser(org, office, "newuser");
        db.Users.Add(user);
        // The history row is attributed to the id passed in, here the admin's.
        db.SaveChanges(admin.Id);

        var history = db.UserHistories.Single();
        Assert.Equal(user.Id, history.UserId);
        Assert.Equal(admin.Id, history.HistoryUserId);
        Assert.Equal("newuser", history.FirstName);

        user.LastName = "Changed";
        // An edit saved with the user's own id adds a second history row attributed to that user.
        db.SaveChanges(user.Id);
        Assert.Equal(2, db.UserHistories.Count());
        Assert.Contains(db.UserHistories, h => h.LastName == "Changed" && h.HistoryUserId == user.Id);
    }

    [Fact]
    public void SaveChanges_ThrowsAndWritesNothingWhenAModelBreaksValidation()
    {
        using var db = SqliteTrackerContext.Create();
        var (org, office) = AddOrganization(db);
        var user = NewUser(org, office, "nofirstname");
        user.FirstName = null;
        db.Users.Add(user);

        var ex = Assert.Throws<ValidationException>(() => db.SaveChanges(1));
        Assert.Contains("FirstName", ex.Message);
        // After the tracker is cleared, the table shows that the failed save inserted nothing.
        db.ChangeTracker.Clear();
        Assert.Empty(db.Users);
    }

    [Fact]
    public void Migrations_ScriptHoldsEveryBuiltMigrationInIdOrder()
    {
        // EF can list migrations and generate the script without opening this unreachable
        // connection.
        var options = new DbContextOptionsBuilder<TrackerContext>()
            .UseSqlServer("Server=127.0.0.1,1;Database=none;Connect Timeout=1").Options;
        using var db = new TrackerContext(options);
        var ids = db.Database.GetMigrations().ToList();
        Assert.Equal(238, ids.Count);
        Assert.Equal(ids.OrderBy(i => i, StringComparer.Ordinal), ids);

        var script = db.GetService<IMigrator>().GenerateScript();
        var at = -1;
        foreach (var id in ids)
        {
            // Each migration id must occur as an N'...' literal later in the script than the one
            // before it.
            var next = script.IndexOf($"N'{id}'", StringComparison.Ordinal);
            Assert.True(next > at, $"{id} is missing or out of order");
            at = next;
        }
    }
}
