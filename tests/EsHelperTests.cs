/*
 * Checks that EsHelper gives each live field of a form's schema an Elasticsearch slot and then
 * copies a submission's values into those slots. The test builds an in-memory SQLite database with
 * one form and runs UpdateEsFormSchema, then checks the saved mappings. It then passes
 * ConvertFormDataFromDoc a document holding two submissions and checks the converted values of the
 * one whose FormId matches.
 */
using Core.Db;
using Core.Db.ElasticSearch;
using Core.Db.Models;
using Core.Helpers.ElasticSearch;
using Core.Helpers.General;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using MongoDB.Bson;
using Stubs.Mongo;
using Stubs.Sqlite;
using Xunit;

namespace Backend.Tests;

public class EsHelperTests
{
    /// <summary>
    /// Each field type gets its own kind of slot, text and textarea share the String slots, and the
    /// deleted field 'gone' must end up with no mapping.
    /// </summary>
    private const string Schema = """
        {"fields":[{"name":"a","type":"text"},{"name":"b","type":"text"},{"name":"c","type":"textarea"},
        {"name":"n","type":"number"},{"name":"d","type":"date"},{"name":"k","type":"checkbox"},
        {"name":"s","type":"selectlist","options":[{"value":"1","text":"One"},{"value":"2","text":"Two"}]},
        {"name":"cl","type":"checkboxlist","options":[{"value":"x","text":"X"},{"value":"y","text":"Y"}]},
        {"name":"u","type":"user"},{"name":"gone","type":"text","isDeleted":true}]}
        """;

    [Fact]
    public async Task FormSubmission_NewFieldsGetNextSlotsAndValuesLandInTheirSlots()
    {
        // The in-memory database lasts only while this connection is open, so the connection must
        // stay open for the whole test.
        using var connection = new SqliteConnection("DataSource=:memory:");
        connection.Open();
        var dbFactory = SqliteTrackerContext.Factory(connection);
        var json = new JsonConverter(dbFactory);
        var helper = new EsHelper(ItemMongoFixture.HostDataCache(dbFactory, new InMemoryMongoFactory()), json, NullLogger<EsHelper>.Instance);
        long formId;
        using (var db = dbFactory())
        {
            var (org, office) = TrackerContextTests.AddOrganization(db);
            db.Users.Add(TrackerContextTests.NewUser(org, office, "editor"));
            db.Add(new ModelTypeModel { Id = 1, Name = "Items" });
            // The form starts with a in String1, c in String3 and a mapping for 'old', which is
            // not in the schema. The asserted result keeps the existing slots and drops 'old'. It
            // gives b String4: the next String slot after the highest used, 3, not the free
            // String2.
            var form = new Form { Name = "Evidence", Schema = Schema, OrganizationId = org.Id, ModelTypeId = 1, FormEsMaps = new List<FormEsMap>
            {
                new() { FieldNameMongo = "a", FieldNameES = "String1" }, new() { FieldNameMongo = "c", FieldNameES = "String3" },
                new() { FieldNameMongo = "old", FieldNameES = "Object1" }
            } };
            db.Forms.Add(form);
            db.SaveChangesNoHistory();
            formId = form.Id;
        }
        // The mappings are loaded together with the form so that UpdateEsFormSchema can see the
        // slots already taken.
        using (var db = dbFactory())
            await helper.UpdateEsFormSchema(db, db.Forms.Include(f => f.FormEsMaps).Single());

        // A fresh context reads back what was saved, and ordering by field name keeps the joined
        // string stable.
        using (var db = dbFactory())
            Assert.Equal("a=String1 b=String4 c=String3 cl=CheckBoxList1 d=Date1 k=Bool1 n=Double1 s=SelectList1 u=StringList1",
                string.Join(" ", db.FormEsMaps.OrderBy(m => m.FieldNameMongo).Select(m => m.FieldNameMongo + "=" + m.FieldNameES)));

        var seen = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);
        // b is stored as the number 12.0 and c is missing. The checkbox list maps option values to
        // booleans, and the user field holds an id string.
        var data = new BsonDocument { { "a", "hello" }, { "b", 12.0 }, { "n", 7 }, { "d", seen }, { "k", true }, { "s", "2" },
            { "cl", new BsonDocument { { "x", true }, { "y", false } } }, { "u", "42" } };
        // The second submission names another form, so only fd1 converts.
        var source = new BsonDocument { { "FormDataAmount", 2 }, { "FormData", new BsonArray
        {
            new BsonDocument { { "_id", "fd1" }, { "FormId", formId }, { "EntityId", 5L }, { "Active", true }, { "OfficeId", 2L }, { "VisibilityId", 1L }, { "Data", data } },
            new BsonDocument { { "_id", "fd2" }, { "FormId", formId + 1 }, { "Data", new BsonDocument() } }
        } } };

        var es = Assert.Single(helper.ConvertFormDataFromDoc(source));
        Assert.Equal(("fd1", 5L, "Evidence"), (es.Id, es.EntityId, es.FormName));
        // The number in text slot b comes back as "12", and the missing c comes back as an empty
        // string.
        Assert.Equal(("hello", "12", ""), (es.String1, es.String4, es.String3));
        // The select list value "2" is shown as its option text.
        Assert.Equal((7.0, seen, true, "Two"), (es.Double1, es.Date1, es.Bool1, es.SelectList1));
        Assert.Equal("X=True Y=False", string.Join(" ", es.CheckBoxList1.Select(c => c.Name + "=" + c.Value)));
        Assert.Equal(new List<string> { "user-42" }, es.StringList1);
        // The date is replaced by its milliseconds since the Unix epoch, and converting again must
        // still yield the same instant.
        data["d"] = new BsonDateTime(seen).MillisecondsSinceEpoch;
        Assert.Equal(seen, Assert.Single(helper.ConvertFormDataFromDoc(source)).Date1);
    }
}
