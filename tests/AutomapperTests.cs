using AutoMapper;
using Core.Db.ElasticSearch;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.GeneralViewModels;
using Microsoft.Data.Sqlite;
using MongoDB.Bson;
using Stubs.Elasticsearch;
using Stubs.Mongo;
using Stubs.Sqlite;
using Xunit;

namespace Backend.Tests;

public class AutomapperTests
{
    /// <summary>
    /// The mapper as the host builds it from the profile; service gives the converters and helpers
    /// that need constructor arguments (null: a parameterless instance).
    /// </summary>
    internal static IMapper Mapper(Func<IMapper, Type, object> service = null)
    {
        // The variable is declared before the configuration so the service callback can capture
        // it. AutoMapper calls that callback only when a converter is first needed, and by then
        // the mapper has been assigned. When the callback returns null, the type needs a
        // parameterless constructor.
        IMapper mapper = null;
        mapper = new MapperConfiguration(cfg => cfg.AddProfile<AutomapperProfile>())
            .CreateMapper(t => service?.Invoke(mapper, t) ?? Activator.CreateInstance(t));
        return mapper;
    }

    [Fact]
    public void EntityTaskConverter_HidesMessageNotesAndLoginsOutsideTheDetailedView()
    {
        var mapper = Mapper();
        var task = new Tsk
        {
            Id = 9, Title = "Review", Message = "Details",
            AssignedUsers = new List<TskUser> { new() { User = new User { Id = 3, FirstName = "Ann", LastName = "Lee", UserName = "alee" } } },
            UserGroups = new List<UserGroupTsk> { new() { UserGroup = new UserGroup { Id = 4, Name = "Clerks" } } },
            TaskAttachments = new List<TaskAttachment> { new() { EntityId = 7, EntityType = TaskAttachmentType.Item } },
            TaskTemplate = new TaskTemplate { TaskSubTypeId = 2, TaskType = new TaskType { Id = 5, Name = "Disposal" } }
        };
        task.Notes.Add(new NoteTask());
        // The option item is set per Map call, so one task object can be mapped both ways. The
        // converter reads it to choose the detailed or the brief view.
        EntityTaskViewModel Map(bool detailed) => mapper.Map<EntityTaskViewModel>(task, o => o.Items[EntityTaskViewModelConverter.DetailedView] = detailed);

        var full = Map(true);
        Assert.Equal(("Details", "Ann Lee (alee)", 1), (full.Message, full.AssignedUsers.Single().Text, full.Notes.Count));
        Assert.Equal(("Clerks", 7L, TaskAttachmentType.Item), (full.UserGroups.Single().Text, full.Entities.Single().EntityId, full.Entities.Single().EntityType));
        // TaskTemplateId is 0 because the template has no Id. TaskSubType is "" because only
        // TaskSubTypeId (2) is set, with no subtype object behind it.
        Assert.Equal((0L, 5L, "Disposal", 2L, ""), (full.TaskTemplateId, full.TaskTypeId, full.TaskType, full.TaskSubTypeId, full.TaskSubType));
        var brief = Map(false);
        // In the brief view the message is "" rather than null, the name drops the login ("Ann
        // Lee" instead of "Ann Lee (alee)"), and Notes is null rather than empty.
        Assert.Equal(("", "Ann Lee", null), (brief.Message, brief.AssignedUsers.Single().Text, brief.Notes));
    }

    [Fact]
    public void ItemHistoryConverter_MapsTheItemThenSetsTheHistoryFields()
    {
        // This converter takes the mapper in its constructor. Every other type gets null here and
        // is built without arguments.
        var mapper = Mapper((m, t) => t == typeof(ItemHistoryMongoToItemHistoryViewModelConverter) ? new ItemHistoryMongoToItemHistoryViewModelConverter(m) : null);
        var at = new DateTime(2026, 2, 3, 4, 5, 6, DateTimeKind.Utc);
        var history = new ItemHistoryMongo
        {
            HistoryId = ObjectId.GenerateNewId(), TimeStamp = at, HistoryUserId = 2, HistoryUserName = "Ann Lee",
            HistoryType = HistoryType.Update, SeqOrgItemHistoryId = 11, Item = new ItemHistory { Id = 5, Description = "Knife" }
        };

        var vm = mapper.Map<ItemHistoryViewModel>(history);

        Assert.Equal((5L, "Knife"), (vm.Id, vm.Description));
        Assert.Equal((history.HistoryId, 2L, "Ann Lee", HistoryType.Update, 11L), (vm.HistoryId, vm.HistoryUserId, vm.HistoryUserName, vm.HistoryType, vm.SeqOrgItemHistoryId));
        // TimeStamp is a nullable DateTimeOffset, so the test compares its UTC value with the
        // DateTime that was stored.
        Assert.Equal(at, vm.TimeStamp.Value.UtcDateTime);
    }

    [Fact]
    public void ItemCaseConverter_ReadsCaseFieldsByNameAndSkipsUnreadableFormData()
    {
        using var connection = new SqliteConnection("DataSource=:memory:");
        connection.Open();
        // The test opens the connection and hands it to the factory, so every context the factory
        // gives sees the same in-memory database. Disposing the connection at the end drops that
        // database.
        var dbFactory = SqliteTrackerContext.Factory(connection);
        var mongo = new InMemoryMongoFactory();
        var mapper = ItemMongoFixture.HostMapper(dbFactory, mongo, ItemMongoFixture.HostDataCache(dbFactory, mongo));
        var created = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        var doc = new BsonDocument
        {
            { "_id", 8L }, { "CaseNumber", "C-8" }, { "CaseOfficerIds", new BsonArray { 3L } }, { "CreatedDate", created },
            { "OffenseDate", BsonNull.Value }, { "ReviewDateNotes", BsonNull.Value }, { "FormDataAmount", 2 }, { "FormData", new BsonArray
            {
                new BsonDocument { { "Data", "{}" }, { "FormId", 1L } }, new BsonDocument { { "Data", new BsonDocument() }, { "FormId", 99L } }
            } }
        };

        var vm = mapper.Map<ItemCaseViewModelList>(doc);

        Assert.Equal((8L, "C-8", created, 2), (vm.Id, vm.CaseNumber, vm.CreatedDate, vm.FormDataAmount));
        Assert.Equal(new long[] { 3 }, vm.CaseOfficerIds);
        // A null OffenseDate stays null, a null ReviewDateNotes becomes "", and missing Tags give
        // an empty list.
        Assert.Equal((null, "", 0, 0), (vm.OffenseDate, vm.ReviewDateNotes, vm.Tags.Count, vm.FormDataParsed.Count));
    }

    [Fact]
    public async Task ItemDocument_PartialIndexUpdateKeepsTheIndexedFieldsTheDocumentLacks()
    {
        using var es = new ElasticsearchStandIn().Start();
        es.CreateIndex("people", StandInElasticSearchConfig.PeopleIndexBody);
        var index = new EsUpdateHelper<ItemViewModelES>(new StandInElasticSearchConfig(es.Uri), Mapper());
        await index.AddDocAsync(new ItemViewModelES { Id = 8, Description = "Knife", Media = { 1, 2 }, DispositionAuthorizationStatusId = 1 });

        // The update carries only two fields. The nested section {Section: 4} is stored as the
        // text "4", while Description and Media, which the update lacks, keep their indexed
        // values.
        await index.UpdateDocAsync(new BsonDocument { { "_id", 8L }, { "DispositionAuthorizationStatusId", 3 }, { "SequentialCaseId", new BsonDocument("Section", 4) } });

        var stored = (await index.GetESClient().GetAsync<ItemViewModelES>(8)).Source;
        Assert.Equal((3L, "4", "Knife"), (stored.DispositionAuthorizationStatusId, stored.SequentialCaseId, stored.Description));
        Assert.Equal(new long[] { 1, 2 }, stored.Media);
    }
}
