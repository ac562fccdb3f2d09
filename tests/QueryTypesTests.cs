/*
 * Checks that the item, case, person, note and check-in query builders turn search models into
 * Elasticsearch, MongoDB and Entity Framework queries that return the expected records. The
 * constructor seeds one organization, office, user and form in the SQLite database from
 * SqliteTests. The form's ES maps route its custom fields into fixed Elasticsearch slots. Each
 * test then seeds documents or rows in the test organization and office, builds a search model
 * with the Search or SearchV2 helpers, and compares the ids or aggregates returned. Nested cases
 * store a saved search through AddSavedSearch and point the outer model's SavedSearchEntities at
 * its id, so the outer builder must resolve the saved one through the dependency-injection
 * container that Services builds.
 */
using Core.Db.ElasticSearch;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Db;
using Core.Helpers.Automapper;
using Core.Helpers.Enums;
using Core.Helpers.Extensions;
using Core.Helpers.FieldsSettings;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Helpers;
using Core.Helpers.Mongo;
using Core.Helpers.Permissions;
using Core.Helpers.Querying.EF;
using Core.Helpers.Querying.ES.ESQueryTypes;
using Core.Helpers.Querying.ES.V2.ESQueryTypes;
using Core.Helpers.Querying.ES.V2;
using Core.Helpers.Querying.ES;
using Core.Helpers.Querying.Mongo.MongoQueryTypes;
using Core.Helpers.Querying.Mongo;
using Core.Helpers.Querying.NestedFilters;
using Core.Helpers.Relationships;
using Core.Helpers.Tasks;
using Core.Helpers.Translations;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using MongoDB.Bson;
using MongoDB.Driver;
using Stubs.Elasticsearch;
using Stubs.Mongo;
using Xunit;

namespace Backend.Tests;

/// <summary>
/// Searches through the query-type tables: Elasticsearch V1 and V2, MongoDB, saved searches as nested filters.
/// </summary>
public class QueryTypesTests : SqliteTests
{
    /// <summary>
    /// Form schema with four custom fields: text "colour", number "n", date "seen" and select list
    /// "s", whose option values are "1" and "2". Custom() looks these names up on this form.
    /// </summary>
    private const string Schema = """
        {"fields":[{"name":"colour","type":"text"},{"name":"n","type":"number"},{"name":"seen","type":"date"},
        {"name":"s","type":"selectlist","options":[{"value":"1","text":"One"},{"value":"2","text":"Two"}]}]}
        """;

    /// <summary>
    /// xUnit creates a new class instance for each test, so each test starts with an empty Mongo
    /// store.
    /// </summary>
    private readonly InMemoryMongoFactory mongo = new();
    private readonly JsonConverter json;
    private readonly DataCache dataCache;
    /// <summary>
    /// Ids of the rows seeded in the constructor; every helper below puts its documents and
    /// searches in this organization and office.
    /// </summary>
    private readonly long org, office, form, user;

    public QueryTypesTests()
    {
        // The JsonConverter is shared by the cache, the DataCache, the Services container and
        // AddSavedSearch, so saved search parameters are serialized and read back the same way.
        json = new JsonConverter(dbFactory);
        // A cache of its own: the static memory cache would share form ids with other test classes' databases.
        var cache = new DistributedDataCacheStrategy(new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions())), json,
            NullLogger<DistributedDataCacheStrategy>.Instance);
        // DataCache reads form data through dbFactory and the per-instance Mongo store, and caches
        // it in the private cache built above.
        dataCache = new DataCache(dbFactory, mongo, json, cache, NullLogger<DataCache>.Instance);
        using var db = dbFactory();
        // AddOrganization returns the organization and its office, which become org and office
        // below.
        var (o, f) = TrackerContextTests.AddOrganization(db);
        var u = TrackerContextTests.NewUser(o, f, "searcher");
        db.Users.Add(u);
        // Model type 1 exists only so the form's ModelTypeId refers to a real row.
        db.Add(new ModelTypeModel { Id = 1, Name = "Items" });
        // Each custom field name is paired with the Elasticsearch slot that holds its value. This
        // is why Item() puts colour into String1 and n into Double1, and Person() puts seen into
        // Date1.
        var maps = new[] { ("colour", "String1"), ("n", "Double1"), ("seen", "Date1"), ("s", "SelectList1") };
        var entity = new Form { Name = "F", Schema = Schema, OrganizationId = o.Id, ModelTypeId = 1,
            FormEsMaps = maps.Select(m => new FormEsMap { FieldNameMongo = m.Item1, FieldNameES = m.Item2 }).ToList() };
        db.Forms.Add(entity);
        // Ids are read only after SaveChangesNoHistory, because the database assigns them on save.
        db.SaveChangesNoHistory();
        (org, office, form, user) = (o.Id, f.Id, entity.Id, u.Id);
    }

    /// <summary>
    /// Every V1 search model starts with an OfficeSelection static field that selects only the test
    /// office, so results are limited to that office unless a test removes or changes this field.
    /// Paging is fixed at the first 10 rows, ordered by Id ascending.
    /// </summary>
    private SearchViewModel Search(IEnumerable<StaticField> fields, params SearchFormField[] forms) => new()
    {
        StaticFields = fields.Prepend(new StaticField { FieldName = "OfficeSelection", Model = $"[{{\"Id\":{office},\"Selected\":true}}]" }).ToList(),
        OfficeIds = new() { office }, CustodyOrgIds = new(), FromOrgIds = new(), DynamicFields = forms.ToList(),
        PageNumber = 1, PageSize = 10, OrderBy = "Id", OrderByAsc = true, ScrollId = ""
    };

    /// <summary>
    /// The criteria enum is stored as its int, which is the form SearchCriteria takes.
    /// </summary>
    private static StaticField Field(string name, object model, FormSearchTypes criteria) => new() { FieldName = name, Model = model, SearchCriteria = (int)criteria };

    /// <summary>
    /// Custom fields always point at the test form, so the builders resolve name against Schema and
    /// FormEsMaps.
    /// </summary>
    private SearchFormField Custom(string name, string model, FormSearchTypes criteria) => new() { FormId = form, Name = name, Model = model, SearchCriteria = (int)criteria };

    /// <summary>
    /// The extra registrations from more go into the collection first and the shared ones are
    /// appended after them. For a service registered by both, GetService returns the last
    /// registration, which is the shared one. The config is registered as its concrete type.
    /// </summary>
    private ServiceProvider Services(IElasticSearchConfig config, Func<IServiceCollection, IServiceCollection> more = null) => (more ?? (s => s))(new ServiceCollection())
        .AddSingleton(dbFactory).AddSingleton(config).AddSingleton<IMongoFactory>(mongo).AddSingleton<IJsonConverter>(json)
        .AddSingleton<IDataCache>(dataCache).AddSingleton<IDateTimeHelper, DateTimeHelper>().AddSingleton<IPropUtils, PropUtils>()
        .AddSingleton<IPermissionsHelper, PermissionsHelper>().AddSingleton<IMongoQueryTypesBuilder, MongoQueryTypesBuilder>()
        .AddSingleton<IDependencyInjectionFactory, DependencyInjectionFactory>().AddSingleton<INestedFilterBuilder, NestedFilterBuilder>()
        .AddTransient<ItemMongoQueryBuilder>().AddTransient<ItemMongoNestedFilter>().AddTransient<CaseMongoQueryBuilder>()
        .AddTransient<CaseHistoryMongoQueryBuilder>().AddTransient<ItemHistoryMongoQueryBuilder>().AddTransient<ItemHistoryMongoNestedFilter>()
        .BuildServiceProvider();

    private static ElasticsearchStandIn StartEs()
    {
        var es = new ElasticsearchStandIn().Start();
        // The people index is created up front from PeopleIndexBody; items, cases and notes are
        // only ever indexed through EsUpdateHelper.
        es.CreateIndex("people", StandInElasticSearchConfig.PeopleIndexBody);
        return es;
    }

    /// <summary>
    /// The item builder is built by hand, but its INestedFilterBuilder comes from a Services
    /// container. A nested saved search can therefore only resolve the filter types registered
    /// there or passed in through more.
    /// </summary>
    private ItemEsQueryBuilder ItemBuilder(ElasticsearchStandIn es, Func<IServiceCollection, IServiceCollection> more = null)
    {
        var config = new StandInElasticSearchConfig(es.Uri);
        var mapper = AutomapperTests.Mapper();
        return new ItemEsQueryBuilder(config, dataCache, new OrganizationFieldsSettingsHelper(dbFactory), new OrganizationItemSharingHelper(dbFactory),
            new PropUtils(), json, mapper, Services(config, more).GetService<INestedFilterBuilder>(), new ESQueryTypesBuilder(new DateTimeHelper()),
            new PermissionsHelper(dbFactory), new EsUpdateHelper<ItemViewModelES>(config, mapper), new ItemGetSortFieldHandler(), NullLogger<ItemEsQueryBuilder>.Instance);
    }

    /// <summary>
    /// Every item is stamped with the test organization as creator, the test office as current
    /// office and the test form on each form entry before indexing. An item meant for another
    /// office must therefore be indexed with AddDocs instead.
    /// </summary>
    private async Task AddItems(ElasticsearchStandIn es, params ItemViewModelES[] items)
    {
        var helper = new EsUpdateHelper<ItemViewModelES>(new StandInElasticSearchConfig(es.Uri), AutomapperTests.Mapper());
        foreach (var item in items)
        {
            item.CreatingOrgId = org;
            item.CurrentOfficeId = office;
            item.FormData.ForEach(f => f.FormId = form);
            await helper.AddDocAsync(item);
        }
    }

    /// <summary>
    /// Each item has one form entry, with colour in String1 and n in Double1, matching the
    /// FormEsMaps pairs.
    /// </summary>
    private static ItemViewModelES Item(long id, long status, long? custody = null, string colour = null, double? n = null) =>
        new() { Id = id, StatusId = status, CustodyOrgId = custody, FormData = new() { new FormDataES { String1 = colour, Double1 = n } } };

    [Fact]
    public async Task EsItemSearch_StaticIsAndCustomContainsMeetOnOneItem()
    {
        using var es = StartEs();
        // Status Is 1 keeps items 1 and 2. Contains "Blue" then keeps only item 1, whose "Dark
        // Blue" matches the lower-case "blue" despite the case difference. So the total is 1 and
        // the page holds item 1.
        await AddItems(es, Item(1, 1, colour: "Dark Blue"), Item(2, 1, colour: "red"), Item(3, 2, colour: "blue"));

        var result = await ItemBuilder(es).PerformSearchAsync(
            Search(new[] { Field("StatusId", 1, FormSearchTypes.Is) }, Custom("colour", "Blue", FormSearchTypes.Contains)), org);

        Assert.Equal((1L, 1L), (result.Item2, result.Item1.Single().Id));
    }

    [Fact]
    public async Task EsTransactionByQuery_CountsItemsInOtherCustodyAndLeavesThemOutOfTheList()
    {
        using var es = StartEs();
        // Items 1 and 2 have status 1. Item 2 is held in custody organization 2, so the count of
        // unsuitable items is 1. Item 3 has custody 2 but status 2, so the status criterion leaves
        // it out of both the count and the list.
        await AddItems(es, Item(1, 1), Item(2, 1, custody: 2), Item(3, 2, custody: 2));
        var builder = ItemBuilder(es);
        // A new model is built for each call because ExcludeUnsuitableTransactionItems changes the
        // model it is given.
        SearchViewModel Query() => Search(new[] { Field("StatusId", 1, FormSearchTypes.Is) });

        Assert.Equal(1, await builder.CountUnsuitableTransactionItems(Query(), org));
        var query = Query();
        builder.ExcludeUnsuitableTransactionItems(query);
        Assert.Equal(1L, (await builder.PerformSearchAsync(query, org)).Item1.Single().Id);
    }

    [Fact]
    public async Task EsV2ItemSearch_StaticIsAndTagIsNotBothRequired()
    {
        using var es = StartEs();
        // Item 1 has tag 7, item 2 has tag 8 and media 1 and 2, and item 3 has status 2. Status Is
        // 1 and Tags IsNot 7 must both hold, which leaves item 2. Its Media list must come back as
        // MediaIds.
        var tagged = new[] { Item(1, 1), Item(2, 1), Item(3, 2) };
        tagged[0].Tags.Add(new TagViewModel { tagModelId = 7 });
        tagged[1].Tags.Add(new TagViewModel { tagModelId = 8 });
        tagged[1].Media.AddRange(new[] { 1L, 2L });
        await AddItems(es, tagged);
        var config = new StandInElasticSearchConfig(es.Uri);
        var builder = new ItemEsQueryBuilderV2(config, new OrganizationFieldsSettingsHelper(dbFactory), dataCache,
            NullLogger<IEsQueryBuilderV2<ItemViewModelList>>.Instance, new ESQueryTypesBuilderV2(), AutomapperTests.Mapper(), new ItemGetSortFieldHandler());
        var model = new SearchViewModelV2
        {
            StaticFields = new() { new() { FieldName = "StatusId", Model = 1, SearchCriteria = (int)FormSearchTypes.Is },
                new() { FieldName = "Tags", Model = new List<object> { 7L }, SearchCriteria = (int)FormSearchTypes.IsNot } },
            OfficeIds = new() { office }, PageNumber = 1, PageSize = 10, OrderBy = "Id", OrderByAsc = true
        };
        var byStatus = new SearchViewModelV2 { StaticFields = new() { new() { FieldName = "StatusId", Model = 2, SearchCriteria = (int)FormSearchTypes.Is } }, OfficeIds = new() { office } };
        // Called without an aggregate function, PerformESCalculation is expected to return the hit
        // count: one item has status 2.
        Assert.Equal(1, await builder.PerformESCalculation(byStatus, org));

        var found = (await builder.PerformSearchAsync(model, org)).Item1.Single();
        Assert.Equal(2L, found.Id);
        Assert.Equal(new List<long> { 1, 2 }, found.MediaIds);
    }

    [Fact]
    public async Task EsStatistics_SumsTheFormFieldOverItemsMatchingTheCustomBound()
    {
        using var es = StartEs();
        // The custom criterion n > 4 keeps items 1 and 2, so Sum over the form's n field is 5 + 7
        // = 12. Item 3 (n = 3) falls outside.
        await AddItems(es, Item(1, 1, n: 5), Item(2, 1, n: 7), Item(3, 1, n: 3));

        var sum = await ItemBuilder(es).PerformESCalculation(Search(Array.Empty<StaticField>(), Custom("n", "4", FormSearchTypes.GreaterThan)),
            org, StatisticsAggregateFunctionsEnum.Sum, form, "n");

        Assert.Equal(12, sum);
    }

    /// <summary>
    /// Unlike AddItems, documents are indexed exactly as given, with no organization, office or
    /// form stamped on them.
    /// </summary>
    private async Task AddDocs<T>(ElasticsearchStandIn es, params T[] docs) where T : class
    {
        var helper = new EsUpdateHelper<T>(new StandInElasticSearchConfig(es.Uri), AutomapperTests.Mapper());
        foreach (var doc in docs) await helper.AddDocAsync(doc);
    }

    /// <summary>
    /// LastNameLC holds the lower-case copy that sorting uses, and the soundex value is passed in
    /// rather than computed. seen goes into the Date1 slot that FormEsMaps pairs with "seen".
    /// </summary>
    private PersonViewModelES Person(long id, string lastName, string soundex = null, long gender = 1, string seen = null) => new()
    {
        Id = id, OrganizationId = org, LastName = lastName, LastNameLC = lastName.ToLower(), LastNameSoundexV2 = soundex, GenderId = gender,
        FormData = new() { new FormDataES { FormId = form, Date1 = seen == null ? null : DateTime.Parse(seen) } }
    };

    /// <summary>
    /// SearchV2 adds no office selection field; the office limit comes only from OfficeIds.
    /// </summary>
    private SearchViewModelV2 SearchV2(string orderBy, params StaticFieldV2[] fields) =>
        new() { StaticFields = fields.ToList(), OfficeIds = new() { office }, PageNumber = 1, PageSize = 10, OrderBy = orderBy, OrderByAsc = true };

    [Fact]
    public async Task EsPersonSearch_CustomLastMonthDate_OrderedOnTheLowerCaseLastName()
    {
        using var es = StartEs();
        // Today is taken as 2026-03-15, so LastMonth means February and keeps Baker (02-20) and
        // adams (02-10) but not carter (03-02). Sorting on the lower-case name puts adams before
        // Baker, whereas an ordinal sort of the raw names would put "Baker" first.
        await AddDocs(es, Person(1, "Baker", seen: "2026-02-20"), Person(2, "adams", seen: "2026-02-10"), Person(3, "carter", seen: "2026-03-02"));
        var config = new StandInElasticSearchConfig(es.Uri);
        var builder = new PersonEsQueryBuilder(config, dataCache, new OrganizationFieldsSettingsHelper(dbFactory), new PropUtils(), json, AutomapperTests.Mapper(),
            Services(config).GetService<INestedFilterBuilder>(), new ESQueryTypesBuilder(new DateTimeHelper()), new PersonGetSortFieldHandler());
        var model = Search(Array.Empty<StaticField>(), Custom("seen", "any", FormSearchTypes.LastMonth));
        (model.StaticFields, model.OrderBy, model.ClientDate, model.ClientTz) = (new List<StaticField>(), "LastName", "2026-03-15T12:00:00Z", "UTC");

        var result = await builder.PerformSearchAsync(model, org);

        Assert.Equal(new[] { 2L, 1L }, result.Item1.Select(p => p.Id));
        Assert.Equal(2L, result.Item2);
    }

    [Fact]
    public async Task EsV2PersonSearch_SoundsLikeAndGender_OrderedOnTheLowerCaseLastName()
    {
        using var es = StartEs();
        // Persons 1, 3 and 4 share the soundex "Smith", but person 3 has gender 2. The two
        // criteria joined by and give persons 1 and 4, in lower-case order "smith" (4) then
        // "smyth" (1).
        await AddDocs(es, Person(1, "Smyth", "Smith"), Person(2, "Jones", "Jones"), Person(3, "Smith", "Smith", 2), Person(4, "smith", "Smith"));
        var builder = new PersonEsQueryBuilderV2(new StandInElasticSearchConfig(es.Uri), dataCache, NullLogger<IEsQueryBuilderV2<PersonViewModelList>>.Instance,
            new ESQueryTypesBuilderV2(), new PersonGetSortFieldHandler(), AutomapperTests.Mapper(), new OrganizationFieldsSettingsHelper(dbFactory));
        var model = SearchV2("LastName", new() { FieldName = "LastName", Model = "Smith", SearchCriteria = (int)FormSearchTypes.SoundsLike },
            new() { FieldName = "GenderId", Model = 1, SearchCriteria = (int)FormSearchTypes.Is });

        var result = await builder.PerformSearchAsync(model, org);

        Assert.Equal(new[] { 4L, 1L }, result.Item1.Select(p => p.Id));
        model.StaticFields[1].AndOr = (SearchV2AndOrEnum)1; // any value but And joins by or
        model.StaticFields.Add(new() { FieldName = "LastName", Model = "Smyth", SearchCriteria = (int)FormSearchTypes.Is });
        // With the gender criterion's join changed and a third criterion requiring the exact last
        // name "Smyth", the test expects only person 1.
        Assert.Equal(new[] { 1L }, (await builder.PerformSearchAsync(model, org)).Item1.Select(p => p.Id));
    }

    [Fact]
    public async Task EsV2NoteSearch_OrganizationAndOfficeNotes_OrderedOnTheLowerCaseCategory()
    {
        using var es = StartEs();
        // Notes 3 and 4 are in the test office and note 5 in another office. Note 5 is left out
        // even though "ash" would sort first. Sorting on the lower-case category puts "bin" (4)
        // before "Cat" (3), which an ordinal sort of the raw names would reverse.
        await AddDocs(es, new[] { ("item-note-3", 3L, "Cat", office), ("item-note-4", 4L, "bin", office), ("item-note-5", 5L, "ash", office + 1) }
            .Select(n => new NoteViewModelES { Id = n.Item1, OriginalNoteId = n.Item2, NoteCategoryName = n.Item3, NoteCategoryNameLC = n.Item3.ToLower(),
                OrganizationId = org, OfficeId = n.Item4 }).ToArray());
        var builder = new NoteEsQueryBuilderV2(new StandInElasticSearchConfig(es.Uri), dataCache, NullLogger<IEsQueryBuilderV2<NoteViewModel>>.Instance,
            new ESQueryTypesBuilderV2(), AutomapperTests.Mapper(), new NoteGetSortFieldHandler());

        var result = await builder.PerformSearchAsync(SearchV2("NoteCategoryName", new StaticFieldV2 { FieldName = "Active", Model = true }), org);

        Assert.Equal(new[] { (4L, "bin"), (3L, "Cat") }, result.Item1.Select(n => (n.Id, n.NoteCategory)));
    }

    /// <summary>
    /// Name and Model both take the model string, such as "items", "cases" or "checkins". The
    /// parameters are stored as JSON through the shared converter. The returned id is the value
    /// later put in SavedSearchEntity.Model.
    /// </summary>
    private long AddSavedSearch(string model, SavedSearchParamsViewModel parameters)
    {
        using var db = dbFactory();
        var search = new SavedSearch { Name = model, Model = model, OrganizationId = org, UserId = user, SearchParameters = json.SerializeObject(parameters) };
        db.SavedSearches.Add(search);
        db.SaveChangesNoHistory();
        return search.Id;
    }

    /// <summary>
    /// Document _id values are read back as Int64, so seeded ids must be numeric.
    /// </summary>
    private List<long> FindIds(string collection, FilterDefinition<BsonDocument> filter) =>
        mongo.GetCollection<BsonDocument>(collection).Find(filter).ToList().Select(d => d["_id"].ToInt64()).ToList();

    /// <summary>
    /// Each case has one form entry for the test form, with the select list value under Data.s and
    /// its lower-case number in CaseNumberLC.
    /// </summary>
    private void AddCases(params (long id, string number, string s)[] cases) => mongo.GetCollection<BsonDocument>("cases").InsertMany(cases.Select(c =>
        new BsonDocument { { "_id", c.id }, { "OrganizationId", org }, { "OfficeId", office }, { "CaseNumberLC", c.number },
            { "FormData", new BsonArray { new BsonDocument { { "FormId", form }, { "Data", new BsonDocument("s", c.s) } } } } }));

    [Fact]
    public void MongoCaseSearch_PrefixOnTheLowerCaseNumberAndSelectListValue_WithTheNumberIndexHint()
    {
        // StartsWith "AB-" matches the lower-case numbers "ab-100" and "ab-200" (cases 1 and 2).
        // The select list criterion s = "2" keeps case 1 only; case 3 has s = "2" but the wrong
        // prefix.
        AddCases((1, "ab-100", "2"), (2, "ab-200", "1"), (3, "xy-100", "2"));
        var builder = Services(new StandInElasticSearchConfig("http://unused")).GetService<CaseMongoQueryBuilder>();

        var filter = builder.CreateQuery(Search(new[] { Field("CaseNumber", "AB-", FormSearchTypes.StartsWith) }, Custom("s", "2", FormSearchTypes.Equal)), org);

        Assert.Equal(new List<long> { 1 }, FindIds("cases", filter));
        // The hint names an index on OfficeId and then CaseNumberLC, so GetHint is expected to
        // reflect the case number criterion just used.
        Assert.Equal("OfficeId_1_CaseNumberLC_1", builder.GetHint());
    }

    [Fact]
    public void MongoCaseHistorySearch_RegexMatchesAnywhereInTheLowerCaseDescription()
    {
        // History ids are the case ids plus 100, so the expected 101 is the history entry of case
        // 1. Its case fields are nested under "Case".
        mongo.GetCollection<BsonDocument>("caseHistory").InsertMany(new[] { (1L, "theft from vehicle"), (2L, "assault") }.Select(c => new BsonDocument
        {
            { "_id", c.Item1 + 100 }, { "HistoryUserId", 5L },
            { "Case", new BsonDocument { { "_id", c.Item1 }, { "OrganizationId", org }, { "OfficeId", office }, { "OffenseDescriptionLC", c.Item2 } } }
        }));
        var builder = Services(new StandInElasticSearchConfig("http://unused")).GetService<CaseHistoryMongoQueryBuilder>();

        // The criterion value "Vehicle" has upper case, yet it must match "theft from vehicle" in
        // the lower-case description.
        var filter = builder.CreateQuery(Search(new[] { Field("OffenseDescription", "Vehicle", FormSearchTypes.Regex) }), org);

        Assert.Equal(new List<long> { 101 }, FindIds("caseHistory", filter));
    }

    [Fact]
    public void MongoCaseSearch_NestedSavedItemSearchKeepsTheCasesOfMatchingItems()
    {
        AddCases((1, "a", "1"), (2, "b", "1"), (3, "c", "1"));
        // Each tuple holds the item id, status, case id and n. The saved search requires status
        // not 3 and n > 4. Item 11 passes, item 12 has status 3 and item 13 has n = 2. So only
        // item 11's case, 1, is kept.
        mongo.GetCollection<BsonDocument>("items").InsertMany(new[] { (11L, 1L, 1L, 5), (12L, 3L, 2L, 9), (13L, 1L, 3L, 2) }.Select(i => new BsonDocument
        {
            { "_id", i.Item1 }, { "StatusId", i.Item2 }, { "CreatingOrgId", org }, { "Cases", new BsonArray { i.Item3 } },
            { "FormData", new BsonArray { new BsonDocument { { "FormId", form }, { "Data", new BsonDocument("n", i.Item4) } } } }
        }));
        var saved = AddSavedSearch("items", new SavedSearchParamsViewModel { Fields = new() { Field("StatusId", 3, FormSearchTypes.IsNot) },
            Forms = new() { Custom("n", "4", FormSearchTypes.GreaterThan) } });
        // UseElasticSearch is off and no Elasticsearch server is started in this test, so the
        // expected case can only come from the items seeded in Mongo.
        var builder = Services(new StandInElasticSearchConfig("http://unused") { UseElasticSearch = false }).GetService<CaseMongoQueryBuilder>();
        var model = Search(Array.Empty<StaticField>());
        model.SavedSearchEntities = new[] { new SavedSearchEntity { Model = saved } };

        Assert.Equal(new List<long> { 1 }, FindIds("cases", builder.CreateQuery(model, org)));
    }

    private CaseViewModelES Case(long id, string number, long item, string colour = null, long? officeId = null, long? orgId = null) => new()
    {
        Id = id, OrganizationId = orgId ?? org, OfficeId = officeId ?? office, CaseNumber = number, CaseNumberLC = number.ToLower(), Items = new() { item },
        FormData = new() { new FormDataES { FormId = form, String1 = colour } }
    };

    // What the Elasticsearch builders take, as the host registers it.
    private static IServiceCollection EsSearch(IServiceCollection s) => s.AddSingleton(AutomapperTests.Mapper())
        .AddSingleton<IOrganizationFieldsSettingsHelper, OrganizationFieldsSettingsHelper>().AddSingleton<IESQueryTypesBuilder, ESQueryTypesBuilder>();

    // The case builder, its sort handler and the saved case search filter as the host registers them.
    private static IServiceCollection CaseEs(IServiceCollection s) => EsSearch(s)
        .AddTransient<IGetSortFieldHandler<CaseViewModelES>, CaseGetSortFieldHandler>().AddTransient<IEsQueryBuilder<CaseViewModelList>, CaseEsQueryBuilder>()
        .AddTransient<CaseEsNestedFilter>();

    [Fact]
    public async Task EsItemSearch_NestedSavedCaseSearchKeepsTheItemsOfMatchingCasesInTheOffice()
    {
        using var es = StartEs();
        // Case 3 also starts with "AB" but lies in another office.
        await AddDocs(es, Case(1, "AB-1", 11), Case(2, "XY-2", 12), Case(3, "AB-3", 13, officeId: office + 1));
        await AddItems(es, Item(11, 1), Item(12, 1), Item(13, 1));
        // Taking StaticFields from Search() stores the saved case search with the office selection
        // included, next to CaseNumber StartsWith "ab". Only case 1 matches, and its item 11 is
        // the only result.
        var saved = AddSavedSearch("cases", new SavedSearchParamsViewModel { Fields = Search(new[] { Field("CaseNumber", "ab", FormSearchTypes.StartsWith) }).StaticFields.ToList() });
        var model = Search(Array.Empty<StaticField>());
        model.SavedSearchEntities = new[] { new SavedSearchEntity { Model = saved } };

        Assert.Equal(new[] { 11L }, (await ItemBuilder(es, CaseEs).PerformSearchAsync(model, org)).Item1.Select(i => i.Id));
    }

    [Fact]
    public async Task EsCaseSearch_StaticStartsWithAndCustomContains_OrderedOnTheLowerCaseNumber()
    {
        using var es = StartEs();
        // StartsWith "ab" and colour Contains "Red" match cases 1 ("AB-2", red) and 2 ("ab-1",
        // dark red). Case 3 is blue, case 4 has the wrong prefix, case 5 belongs to another
        // organization and case 6 to another office. Sorting on the lower-case number gives ab-1
        // then ab-2, that is 2 then 1.
        await AddDocs(es, Case(1, "AB-2", 0, "red"), Case(2, "ab-1", 0, "dark red"), Case(3, "AB-3", 0, "blue"), Case(4, "XY-4", 0, "red"),
            Case(5, "ab-0", 0, "red", orgId: org + 1), Case(6, "ab-6", 0, "red", officeId: office + 1));
        var builder = (CaseEsQueryBuilder)Services(new StandInElasticSearchConfig(es.Uri), CaseEs).GetService<IEsQueryBuilder<CaseViewModelList>>();
        var model = Search(new[] { Field("CaseNumber", "ab", FormSearchTypes.StartsWith) }, Custom("colour", "Red", FormSearchTypes.Contains));
        model.OrderBy = "CaseNumber";

        var result = await builder.PerformSearchAsync(model, org);

        Assert.Equal(new[] { 2L, 1L }, result.Item1.Select(c => c.Id));
        Assert.Equal(2L, result.Item2);

        // The global search keeps to the given offices: case 6 of the organization's other office is left out.
        using var db = dbFactory();
        // The global search term "AB" has no colour criterion, so blue case 3 joins the result. It
        // sorts after ab-1 and ab-2 on the lower-case number.
        var global = await ((CaseEsQueryBuilder)Services(new StandInElasticSearchConfig(es.Uri), CaseEs).GetService<IEsQueryBuilder<CaseViewModelList>>())
            .PerformSearchGlobal(new[] { "AB" }, org, new List<long> { office }, db, 0, 10, "CaseNumber", true);
        Assert.Equal(new[] { 2L, 1L, 3L }, global.Item1.Select(c => c.Id));
    }

    /// <summary>
    /// The descriptions are "Red bicycle", "Blue car" and "red car". IsNot "blue car" still
    /// excludes "Blue car", which leaves 2. StartsWith "Red" counts both "Red bicycle" and "red
    /// car". The regex "ycl" matches only inside "bicycle".
    /// </summary>
    [Theory]
    [InlineData(FormSearchTypes.Is, "Blue car", 1)]
    [InlineData(FormSearchTypes.IsNot, "blue car", 2)]
    [InlineData(FormSearchTypes.StartsWith, "Red", 2)]
    [InlineData(FormSearchTypes.Regex, "ycl", 1)]
    public async Task EsStaticCriteria_CountTheMatchingDescriptions(FormSearchTypes criteria, string value, double expected)
    {
        using var es = StartEs();
        var items = new[] { Item(1, 1), Item(2, 1), Item(3, 1) };
        (items[0].Description, items[1].Description, items[2].Description) = ("Red bicycle", "Blue car", "red car");
        await AddItems(es, items);

        // Count needs no form or field, so 0 and an empty name are passed.
        var count = await ItemBuilder(es).PerformESCalculation(Search(new[] { Field("Description", value, criteria) }),
            org, StatisticsAggregateFunctionsEnum.Count, 0, string.Empty);

        Assert.Equal(expected, count);
    }

    [Theory]
    [InlineData("colour", "RED", FormSearchTypes.NotEqual, "2 3")]
    [InlineData("colour", "ar", FormSearchTypes.DoesNotContain, "1")]
    [InlineData("colour", "", FormSearchTypes.Equal, "1 2 3")]
    [InlineData("n", "5", FormSearchTypes.LessThanOrEqualTo, "1 2")]
    [InlineData("seen", "2026-03-02", FormSearchTypes.Exactly, "2")]
    [InlineData("seen", "5", FormSearchTypes.OlderThanX, "1 2")]
    [InlineData("seen", "10", FormSearchTypes.NewerThanX, "2 3")]
    [InlineData("seen", "any", FormSearchTypes.LastMonth, "1")]
    public void MongoCustomCriteria_MatchInsideTheFormEntry(string name, string value, FormSearchTypes criteria, string expected)
    {
        // Rows are numbered 1 to 3 in order. NotEqual "RED" drops "red", and DoesNotContain "ar"
        // drops "dark car" and "Scarlet". An empty Equal value matches all three rows. n ≤ 5 keeps
        // 3 and 5. Only row 2 falls on 2026-03-02.
        var rows = new[] { ("red", 3, new DateTime(2026, 2, 10)), ("dark car", 5, new DateTime(2026, 3, 2)), ("Scarlet", 7, new DateTime(2026, 3, 9)) };
        mongo.GetCollection<BsonDocument>("cases").InsertMany(rows.Select((r, i) => new BsonDocument
        {
            { "_id", i + 1L }, { "OrganizationId", org }, { "OfficeId", office }, { "FormData", new BsonArray { new BsonDocument
                { { "FormId", form }, { "Data", new BsonDocument { { "colour", r.Item1 }, { "n", r.Item2 }, { "seen", DateTime.SpecifyKind(r.Item3, DateTimeKind.Utc) } } } } } }
        }));
        var field = Custom(name, value, criteria);
        // The expected ids for the X-days criteria count back from ToModel, not from ClientDate.
        // 2026-03-12 less 5 days is 03-07, so rows 1 and 2 are older. Less 10 days is 03-02, which
        // makes rows 2 and 3 newer, with the bound day counted as newer.
        field.ToModel = "2026-03-12";
        var model = Search(Array.Empty<StaticField>(), field);
        (model.ClientDate, model.ClientTz) = ("2026-03-15T12:00:00Z", "UTC");

        var filter = Services(new StandInElasticSearchConfig("http://unused")).GetService<CaseMongoQueryBuilder>().CreateQuery(model, org);

        Assert.Equal(expected, string.Join(" ", FindIds("cases", filter)));
    }

    [Fact]
    public void MongoCaseSearch_NestedSavedItemHistorySearchWithoutFormsKeepsItsCustodySelection()
    {
        AddCases((1, "a", "1"), (2, "b", "1"));
        // History ids are the case ids plus 20. Entry 21 is held in custody 2 and names case 1,
        // while entry 22 is in custody 3 and names case 2.
        mongo.GetCollection<BsonDocument>("itemHistory").InsertMany(new[] { (1L, 2L), (2L, 3L) }.Select(h => new BsonDocument
        {
            { "_id", h.Item1 + 20 }, { "HistoryUserId", user },
            { "Item", new BsonDocument { { "CreatingOrgId", org }, { "CustodyOrgId", h.Item2 }, { "Cases", new BsonArray { h.Item1 } } } }
        }));
        var custody = Field("CustodyOrgSelection", "[{\"Id\":2,\"Selected\":true}]", FormSearchTypes.Is);
        // The saved item search keeps only the custody selection of organization 2 and has no
        // Forms.
        var saved = AddSavedSearch("items", new SavedSearchParamsViewModel { Fields = new() { custody } });
        using (var db = dbFactory())
        {
            // IsHistorySearch is set after saving, so the saved search is marked as a history
            // search; the only Mongo data it can match is the itemHistory seeded above.
            db.SavedSearches.Find(saved).IsHistorySearch = true;
            db.SaveChangesNoHistory();
        }
        var model = Search(Array.Empty<StaticField>());
        model.SavedSearchEntities = new[] { new SavedSearchEntity { Model = saved } };

        var builder = Services(new StandInElasticSearchConfig("http://unused") { UseElasticSearch = false }).GetService<CaseMongoQueryBuilder>();

        Assert.Equal(new List<long> { 1 }, FindIds("cases", builder.CreateQuery(model, org)));
    }

    [Fact]
    public async Task EsItemSearch_NestedSavedItemSearchWithOnlyAnOfficeSelectionKeepsTheItemsNamedByItsItemsCases()
    {
        using var es = StartEs();
        // Items 1 to 3 are in the test office, and only item 1 names a case, 2.
        var items = new[] { Item(1, 1), Item(2, 1), Item(3, 1) };
        items[0].Cases = new() { 2 };
        await AddItems(es, items);
        // Item 4 sits in another office and names case 3. It goes through AddDocs because AddItems
        // would reset its office.
        var elsewhere = Item(4, 1);
        (elsewhere.CreatingOrgId, elsewhere.CurrentOfficeId, elsewhere.Cases) = (org, office + 1, new() { 3 });
        await AddDocs(es, elsewhere);
        // The saved item search holds only the office selection, so it matches items 1 to 3. Their
        // only case id is 2, and the outer search is expected to return the item whose id is 2.
        var saved = AddSavedSearch("items", new SavedSearchParamsViewModel { Fields = Search(Array.Empty<StaticField>()).StaticFields.ToList() });
        // The item builder comes from the container this time, so it and the nested
        // ItemEsNestedFIlter share the registrations listed here.
        var services = Services(new StandInElasticSearchConfig(es.Uri), s => EsSearch(s).AddLogging()
            .AddSingleton<IOrganizationItemSharingHelper, OrganizationItemSharingHelper>().AddSingleton(typeof(IEsUpdateHelper<>), typeof(EsUpdateHelper<>))
            .AddSingleton<IGetSortFieldHandler<ItemViewModelES>, ItemGetSortFieldHandler>()
            .AddTransient<ItemEsQueryBuilder>().AddTransient<IEsQueryBuilder<ItemViewModelList>, ItemEsQueryBuilder>().AddTransient<ItemEsNestedFIlter>());
        var model = Search(Array.Empty<StaticField>());
        model.SavedSearchEntities = new[] { new SavedSearchEntity { Model = saved } };

        var result = await services.GetService<ItemEsQueryBuilder>().PerformSearchAsync(model, org);

        Assert.Equal(new[] { 2L }, result.Item1.Select(i => i.Id));
    }

    /// <summary>
    /// Check-ins of org 1 in its office at location 5 (Ann, item 11) and in a second office at
    /// location 6 (Bob, item 12), and one of another organization at location 5 (item 13).
    /// </summary>
    private (long officeB, long location5, long[] ids) AddCheckIns()
    {
        // The check-ins need a second office of the test organization and a second organization
        // with its own office.
        using var db = dbFactory();
        var (org2, office2) = TrackerContextTests.AddOrganization(db, "Other");
        var officeB = new Office { Name = "B", OrganizationId = org, Active = true };
        db.Offices.Add(officeB);
        db.SaveChangesNoHistory();
        // Location 0 belongs to the test office and location 1 to office B. The returned location5
        // is location 0's id.
        var locations = new[] { office, officeB.Id }.Select(o => new Location { Name = "L", OfficeId = o, Active = true }).ToArray();
        db.Locations.AddRange(locations);
        var rows = new[] { (org, office, locations[0], "Ann"), (org, officeB.Id, locations[1], "Bob"), (org2.Id, office2.Id, locations[0], "Cy") };
        // Check-in i is dated 2026-01-0(i+1) and holds item 11 + i, so the items are 11 for Ann,
        // 12 for Bob and 13 for Cy.
        var checkIns = rows.Select((r, i) => new CheckIn { OrganizationId = r.Item1, OfficeId = r.Item2, Location = r.Item3, ReturnedByName = r.Item4,
            CheckedInById = user, Date = new DateTimeOffset(2026, 1, 1 + i, 0, 0, 0, TimeSpan.Zero),
            ItemIds = new List<CheckInItem> { new() { ItemIdModel = new ItemId { Item_Id = 11 + i } } } }).ToArray();
        db.CheckIns.AddRange(checkIns);
        db.SaveChangesNoHistory();
        return (officeB.Id, locations[0].Id, checkIns.Select(c => c.Id).ToArray());
    }

    [Fact]
    public void EfCheckInQuery_OfficeExclusionLowerCaseTextCriteriaAndPaging()
    {
        var (_, location5, ids) = AddCheckIns();
        var builder = new EfQueryBuilder<CheckIn>(dbFactory, QueryableEx.Sort);
        List<long> Ids(bool page, params StaticField[] fields) => builder.CreateQuery(Search(fields), org, user, page).Select(c => c.Id).ToList();
        var notOffice = Search(Array.Empty<StaticField>());
        // Turning the office selection to NotEqual excludes the test office. Of the organization's
        // check-ins this leaves Bob's in office B, while Cy's is outside the organization.
        notOffice.StaticFields.Single().SearchCriteria = (int)FormSearchTypes.NotEqual;

        Assert.Equal(new[] { ids[1] }, builder.CreateQuery(notOffice, org, user, false).Select(c => c.Id));
        // "AN" must match "Ann" despite the case difference.
        Assert.Equal(new[] { ids[0] }, Ids(false, Field("ReturnedByName", "AN", FormSearchTypes.StartsWith)));
        // The office selection already limits results to Ann's check-in at location 5, so
        // excluding location 5 leaves nothing. Bob's check-in at location 6 is in office B.
        Assert.Empty(Ids(false, Field("LocationId", location5, FormSearchTypes.IsNot)));
        // Paging is switched on here. The lower-case "ann" still matches exactly.
        Assert.Equal(new[] { ids[0] }, Ids(true, Field("ReturnedByName", "ann", FormSearchTypes.Is)));
    }

    [Fact]
    public void SavedCheckInSearch_AsNestedFilterGivesTheItemsCheckedInAtTheLocationInTheOrganizationsOffice()
    {
        using var es = StartEs();
        var (_, location5, _) = AddCheckIns();
        using (var db = dbFactory())
        {
            // The item status names are seeded in the database before the saved check-in search is
            // resolved.
            db.Statuses.AddRange(new[] { "Checked In", "Checked Out", "Disposed" }.Select(n => new ItemStatus { Name = n }));
            db.SaveChangesNoHistory();
        }
        // The saved check-in search keeps location 5 and the test office. Cy's check-in at the
        // same location belongs to another organization and is left out, so only Ann's item 11
        // remains.
        var saved = AddSavedSearch("checkins", new SavedSearchParamsViewModel { Fields = Search(new[] { Field("LocationId", location5, FormSearchTypes.Is) }).StaticFields.ToList() });
        var services = Services(new StandInElasticSearchConfig(es.Uri), s => s.AddSingleton(AutomapperTests.Mapper())
            .AddSingleton(typeof(IEsUpdateHelper<>), typeof(EsUpdateHelper<>)).AddSingleton<IMongoItemHandler, MongoItemHandler>()
            .AddSingleton<ITasksHelper, TasksHelper>().AddSingleton<IFormHelper, FormHelper>().AddSingleton<ITranslationsHelperBase, TranslationsHelperBase>()
            .AddSingleton<IOrganizationFieldsSettingsHelper, OrganizationFieldsSettingsHelper>().AddSingleton<IItemStatusList, ItemStatusList>()
            .AddSingleton<ICaseLevelPermissionsHelper, CaseLevelPermissionsHelper>().AddSingleton<IItemHelper, ItemHelper>()
            .AddSingleton<IEfQueryBuilder<CheckIn>>(new EfQueryBuilder<CheckIn>(dbFactory, QueryableEx.Sort)).AddTransient<CheckInNestedFilter>());

        // CreateBase is expected to yield exactly one nested filter, the one for the single saved
        // search.
        var filter = Assert.Single(services.GetService<INestedFilterBuilder>().CreateBase(new SearchViewModel { SavedSearchEntities = new[] { new SavedSearchEntity { Model = saved } } }));

        Assert.Equal(new[] { 11L }, filter.GetNestedSearchIds());
    }
}
