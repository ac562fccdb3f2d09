/*
 * Reads and renders the custom form fields of an item against one form that has a field of each
 * kind, registered for orgA on the Mongo item fixture. The constructor seeds the form, its
 * organization link and a user group in the relational database. It then builds the helper on the
 * fixture's data cache and one shared Bson record that fills four of the eight fields. The first
 * test maps a whole item document through the mapper's list conversion. The theory runs one switch
 * block per helper member name, each reading field definitions from the cache, keyed by field
 * name.
 */
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.General;
using Core.Helpers.Reporting;
using MongoDB.Bson;
using Xunit;

namespace Backend.Tests;

public class ReportCustomFormFieldTests : ItemMongoFixture
{
    /// <summary>
    /// Eight fields, one per type, each with a unique name so they can be keyed by name. Only s, d,
    /// cl and u get values in data, so n, t, k and p show how an unset field renders. The
    /// value/text option pairs are what turn stored select and checkbox values into display text.
    /// </summary>
    private const string Schema = """
        {"fields":[{"name":"s","displayName":"S","type":"selectlist","options":[{"value":"1","text":"One"},{"value":"2","text":"Two"}]},
        {"name":"d","displayName":"D","type":"date"},{"name":"cl","displayName":"CL","type":"checkboxlist","options":[{"value":"x","text":"X"},{"value":"y","text":"Y"}]},
        {"name":"u","displayName":"U","type":"user"},{"name":"n","displayName":"N","type":"number"},{"name":"t","displayName":"T","type":"text"},
        {"name":"k","displayName":"K","type":"checkbox"},{"name":"p","displayName":"P","type":"person"}]}
        """;

    /// <summary>
    /// A fixed UTC instant, used both as the stored date value and as the item's creation date, so
    /// expected strings never depend on the clock.
    /// </summary>
    private static readonly DateTime Seen = new(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);

    /// <summary>
    /// Ids are assigned by the database on save, so they are kept here for the tests to use.
    /// </summary>
    private readonly long formId, groupId;
    private readonly ReportCustomFormFieldHelper helper;
    private readonly BsonDocument data;

    public ReportCustomFormFieldTests()
    {
        using (var db = dbFactory())
        {
            db.ModelTypeModels.Add(new ModelTypeModel { Id = 1, Name = "Items" });
            var form = new Form { Id = 1341, Name = "Evidence", Schema = Schema, OrganizationId = orgA, ModelTypeId = 1 };
            db.Forms.Add(form);
            var group = new UserGroup { Name = "Clerks", OrganizationId = orgA };
            db.UserGroups.Add(group);
            // This first save gives the form its id, which the OrganizationForm link below needs,
            // hence two saves in this order.
            db.SaveChangesNoHistory();
            db.OrganizationForms.Add(new OrganizationForm { OrganizationId = orgA, FormId = form.Id, IsActive = true });
            db.SaveChangesNoHistory();
            (formId, groupId) = (form.Id, group.Id);
        }
        // The helper reads form definitions through the fixture's data cache, which sees the form
        // seeded above.
        helper = new ReportCustomFormFieldHelper(dataCache, new DateTimeHelper());
        // A user value is stored as "user-" plus the id (and a group as "group-" plus the id, as
        // used below). A checkbox list is stored as a map from option value to checked flag, here
        // with only x checked.
        data = new BsonDocument { { "s", "2" }, { "d", Seen }, { "cl", new BsonDocument { { "x", true }, { "y", false } } }, { "u", $"user-{userId}" } };
    }

    [Fact]
    public void FormListConverter_ShowsEachFieldAsReportsDo()
    {
        // FormDataAmount matches the single FormData entry. Its FormId and OrganizationId tie the
        // record to the seeded form for orgA.
        var doc = new BsonDocument
        {
            { "_id", 7L }, { "CaseNumber", "C-7" }, { "CreatedDate", Seen }, { "FormDataAmount", 1 },
            { "FormData", new BsonArray { new BsonDocument { { "FormId", formId }, { "OrganizationId", orgA }, { "Data", data } } } }
        };

        var parsed = mapper.Map<ItemCaseViewModelList>(doc).FormDataParsed;

        // Values follow schema order. Select value 2 shows its option text, the date is rendered
        // as ISO UTC, and the checkbox list shows only the checked option's text. The user id
        // becomes the user's full name. The unset number and person fields give null, the unset
        // text field gives an empty string and the unset checkbox gives "False".
        Assert.Equal(new[] { "Two", "2026-03-04T05:06:07Z", "X", "Ann Lee", null, "", "False", null }, parsed.Select(f => f.Value));
    }

    /// <summary>
    /// Each inline name selects one block of the switch below; every listed name has a matching
    /// case.
    /// </summary>
    [Theory]
    [InlineData("ParseFieldValue")]
    [InlineData("ParseFieldValueAsync")]
    [InlineData("ParseFieldAsValueAsync")]
    [InlineData("ParseFieldAsValue")]
    [InlineData("ParseTypeaheadString")]
    [InlineData("GetCustomFormFields")]
    [InlineData("SetValueToTag")]
    [InlineData("SetCustomFieldsToReport")]
    [InlineData("ExtractPersonCustomFieldsFromHtml")]
    [InlineData("ReturnUser")]
    [InlineData("ReturnUserGroup")]
    [InlineData("ParseFieldAsValueListValues")]
    public async Task Members_ReadAndRenderCustomFields(string member)
    {
        // The dictionary key is each field's Name. Names are unique in the schema, so ToDictionary
        // does not meet a duplicate key.
        var fields = dataCache.GetFormCustomFields(formId).CustomFormItems.ToDictionary(f => f.Name);
        // Wraps a raw value in a named element, the shape the helper receives when it reads one
        // field of a stored document.
        BsonElement Element(string name, BsonValue value) => new(name, value);
        switch (member)
        {
            case "ParseFieldValue":
                // 05:06:07 UTC shown in America/New_York, which is UTC-5 at that instant, comes
                // out five hours earlier as 00:06 in the given format.
                Assert.Equal("2026-03-04 00:06", helper.ParseFieldValue(fields["d"], data.GetElement("d"), 0, "yyyy-MM-dd HH:mm", orgA, "America/New_York"));
                // A default element, with no name and no value, renders as an empty string rather
                // than failing.
                Assert.Equal("", helper.ParseFieldValue(fields["d"], default, 0, "yyyy-MM-dd", orgA));
                break;
            case "ParseFieldValueAsync":
                // The stored select value "2" is resolved to its option text.
                Assert.Equal("Two", await helper.ParseFieldValueAsync(fields["s"], data.GetElement("s"), 0, "d", orgA));
                break;
            case "ParseFieldAsValueAsync":
                // A person value stored as the string "12" comes back as the long 12.
                Assert.Equal(12L, await helper.ParseFieldAsValue(fields["p"], Element("p", "12"), orgA));
                break;
            case "ParseFieldAsValue":
                // A number stored as a string parses to the double 12.5; a text field given the
                // double 12.0 comes back as "12" without decimals; a checkbox keeps its bool.
                Assert.Equal(12.5, helper.ParseFieldAsValue(fields["n"], Element("n", "12.5"), orgA, false));
                Assert.Equal("12", helper.ParseFieldAsValue(fields["t"], Element("t", 12.0), orgA, false));
                Assert.Equal(true, helper.ParseFieldAsValue(fields["k"], Element("k", true), orgA, false));
                // An array mixing a user and a group id resolves each to a name and joins them
                // with ", " in array order.
                Assert.Equal($"Ann Lee, Clerks", helper.ParseFieldAsValue(fields["u"], Element("u", new BsonArray { $"user-{userId}", $"group-{groupId}" }), orgA, false));
                Assert.Equal("Ann Lee", helper.ParseFieldAsValue(fields["u"], Element("u", userId), orgA, false));
                // A whitespace-only date gives null; a number is read as milliseconds since the
                // epoch and converts back to the same UTC DateTime.
                Assert.Null(helper.ParseFieldAsValue(fields["d"], Element("d", " "), orgA, false));
                Assert.Equal(Seen, helper.ParseFieldAsValue(fields["d"], Element("d", new BsonDateTime(Seen).MillisecondsSinceEpoch), orgA, false));
                break;
            case "ParseFieldAsValueListValues":
                // With the last argument true, a checkbox list yields the keys whose flag is true,
                // and a select yields its raw value "2" instead of the option text.
                Assert.Equal(new List<string> { "x" }, helper.ParseFieldAsValue(fields["cl"], data.GetElement("cl"), orgA, true));
                Assert.Equal("2", helper.ParseFieldAsValue(fields["s"], data.GetElement("s"), orgA, true));
                break;
            case "ParseTypeaheadString":
                // The typeahead string is split at " > " into form name and field name.
                Assert.Equal(Tuple.Create("Evidence", "Due"), helper.ParseTypeaheadString("Evidence > Due"));
                break;
            case "GetCustomFormFields":
                // Matching ignores case, as "EVIDENCE > s" finds form Evidence and field S. The
                // tag text is built as ~prefix.FormName.DisplayName~.
                using (var db = dbFactory())
                {
                    // A form part alone matches by prefix; with a field part the form name must match whole.
                    Assert.Equal("~item.Evidence.S~", Assert.Single(helper.GetCustomFormFields(db, 1, orgA, "item", "EVIDENCE > s")).Text);
                    Assert.Empty(helper.GetCustomFormFields(db, 1, orgA, "item", "evid > s"));
                    // Eight is the schema's whole field count, so the prefix match on the form
                    // name returns every field.
                    Assert.Equal(8, helper.GetCustomFormFields(db, 1, orgA, "item", "evid").Count);
                }
                break;
            case "SetValueToTag":
                // A null value replaces the tag with nothing, so both spaces around it stay and
                // the result holds two spaces.
                Assert.Equal("a  b", helper.SetValueToTag("a ~t~ b", "~t~", null));
                break;
            case "SetCustomFieldsToReport":
                // FormDatumMongo holds its data as a JSON string, hence the serialization of the
                // shared record.
                var datum = new FormDatumMongo { FormId = formId, OrganizationId = orgA, Data = data.ToJson() };
                // The second datum has no data and no organization. Evidence tags are filled with
                // rendered values, while the tag for form Other, which none of the data matches,
                // is left in the text unchanged.
                Assert.Equal("<p>Two / Ann Lee / ~item.Other.S~</p>", await helper.SetCustomFieldsToReport(new List<FormDatumMongo> { datum, new() { FormId = formId } },
                    "item", "<p>~item.Evidence.S~ / ~item.Evidence.U~ / ~item.Other.S~</p>", userId, orgA, 0, "", "d", "restricted"));
                break;
            case "ExtractPersonCustomFieldsFromHtml":
                // The repeated person tag yields a single result, and the item tag is not picked
                // up.
                var found = Assert.Single(helper.ExtractPersonCustomFieldsFromHtml("~person.Id.Eyes~ and ~person.Id.Eyes~, ~item.X.Y~"));
                Assert.Equal(("Id", "Eyes", "~person.Id.Eyes~"), (found.CustomFormName, found.FieldName, found.Text));
                break;
            case "ReturnUser":
                Assert.Equal("Ann Lee", helper.ReturnUser(userId, orgA));
                break;
            case "ReturnUserGroup":
                // The same group looked up under orgB yields an empty string, so the lookup is
                // bounded by organization.
                Assert.Equal(("Clerks", ""), (helper.ReturnUserGroup(groupId, orgA), helper.ReturnUserGroup(groupId, orgB)));
                break;
        }
    }
}
