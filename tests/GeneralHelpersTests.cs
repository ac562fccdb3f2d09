using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Permissions;
using Core.Helpers.Querying;
using Core.Helpers.Translations;
using Xunit;

namespace Backend.Tests;

public class GeneralHelpersTests : SqliteTests
{
    private readonly JsonConverter json;

    public GeneralHelpersTests() => json = new(dbFactory);

    [Fact]
    public void JsonConverter_ReadsSelectedIdsAndCaseOfficersFromSearchStaticFields()
    {
        var search = json.GetSearchViewModel<SearchViewModel>("""
            {"StaticFields":[{"FieldName":"Categories","Model":[{"Id":1,"Selected":true},{"Id":2,"Selected":false}]},
             {"FieldName":"CaseOfficers","Model":{"Items":[{"Type":"user","Id":3},{"Type":"group","Id":4}]}}]}
            """);

        Assert.Equal(new List<long> { 1 }, json.GetIdsFromStaticFieldList(search.StaticFields, "Categories"));
        Assert.Equal(new List<long> { 1, 2 }, json.GetIdsFromStaticFieldList(search.StaticFields, "Categories", true));
        Assert.Null(json.GetIdsFromStaticFieldList(search.StaticFields, "Tags"));
        Assert.Equal(new List<string> { "user-3", "group-4" }, json.GetCaseOfficerIdsFromStaticFieldList(search.StaticFields));
        Assert.Null(json.GetCaseOfficerIdsFromStaticFieldList(new[] { new StaticField { FieldName = "CaseOfficers", Model = """{"Items":[]}""" } }));
    }

    [Fact]
    public void JsonConverter_ModelsCasingAndCustomFormFields()
    {
        Assert.Equal(5, json.ConvertToModel<MultipleSelectionViewModel>("""{"id":5}""").Id);
        Assert.Equal(5, json.ConvertToModelFast<MultipleSelectionViewModel>("""{"id":5}""").Id);
        Assert.Equal("""{"itemId":1}""", json.SerializeObjectAsCamelCase(new { ItemId = 1 }));
        Assert.Equal("""{"itemId":1}""", json.SerializeObjectAsCamelCaseFast(new { ItemId = 1 }));

        const string schema = """
            {"fields":[{"name":"a","type":"text"},{"name":"b","type":"text","isDeleted":true},
             {"name":"t","type":"dropdowntypeahead","options":[{"value":"s","text":"Schema"}]},
             {"name":"u","type":"dropdowntypeahead","options":[{"value":"s","text":"Schema"}]}]}
            """;
        var items = new[] { new FormItem { Name = "T", FormOptions = new[] { new FormOption { Value = "1", Text = "One" } } } };
        var fields = json.ConvertToCustomFormItemList(schema, items);
        Assert.Equal("a t u", string.Join(" ", fields.Select(f => f.Name)));
        Assert.Equal(("One", "Schema"), (fields[1].Options.Single().Text, fields[2].Options.Single().Text));
        Assert.Equal(4, json.ConvertToCustomFormItemList(schema, null, true).Count);
    }

    [Fact]
    public void PropUtils_NamesMembersReadInExpressionsAndAttributedProperties()
    {
        var utils = new PropUtils();

        Assert.Equal("CreatingOrgId", utils.GetPropertyName<ItemViewModel>(i => i.CreatingOrgId));
        Assert.Equal("Description", utils.GetPropertyName<ItemViewModel>(i => i.Description));
        Assert.Null(utils.GetPropertyName<ItemViewModel>(i => i.ToString()));
        Assert.Equal(new List<string> { "OffenseDescription", "OffenseLocation", "ReviewDateNotes" }, utils.GetPropertyNames<CaseViewModel, TrackerMaxLengthAttribute>());
    }

    [Fact]
    public async Task SearchModelValidation_RejectsBadModelsAndPagingBeforeOfficeChecks()
    {
        var validation = new SearchModelValidation(new TranslationsHelperBase(dbFactory), new PermissionsHelper(dbFactory));
        string Paging(int size, int number = 1, bool items = false, int max = 0) =>
            validation.Validate(new CustomPageSizeSearchViewModel { PageSize = size, PageNumber = number, MaxPageSize = max }, items);

        Assert.Equal("Model is invalid.", validation.Validate(null, false));
        Assert.Equal("Page size greater than max which is 50", Paging(60, max: 50));
        Assert.Equal("Page size greater than max which is 100", Paging(200, max: 500));
        Assert.Equal("", Paging(1000, items: true));
        Assert.Equal("Page size greater than max which is 1000", Paging(1001, items: true));
        Assert.Equal("Paging parameters are out of range.", Paging(10, 0));
        Assert.Equal("Paging parameters are out of range.", Paging(0));
        Assert.Equal("Paging parameters out of range", validation.Validate(new TasksListRequest()));
        Assert.Equal("", validation.Validate(new TasksListRequest { PageNumber = 1 }));

        Assert.Equal("Model is invalid.", await validation.Validate(new SearchViewModel { OfficeIds = new() }, 1, 1, null));
        var badPage = new SearchViewModel { StaticFields = new List<StaticField>(), OfficeIds = new() { 3 }, PageNumber = 1, PageSize = 101 };
        Assert.Equal("Page size greater than max which is 100", await validation.Validate(badPage, 1, 1, null));
    }
}
