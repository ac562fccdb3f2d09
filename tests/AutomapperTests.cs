using AutoMapper;
using Core.Db.ElasticSearch;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Helpers;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging.Abstractions;
using MongoDB.Bson;
using MongoDB.Driver;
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
        EntityTaskViewModel Map(bool detailed) => mapper.Map<EntityTaskViewModel>(task, o => o.Items[EntityTaskViewModelConverter.DetailedView] = detailed);

        var full = Map(true);
        Assert.Equal(("Details", "Ann Lee (alee)", 1), (full.Message, full.AssignedUsers.Single().Text, full.Notes.Count));
        Assert.Equal(("Clerks", 7L, TaskAttachmentType.Item), (full.UserGroups.Single().Text, full.Entities.Single().EntityId, full.Entities.Single().EntityType));
        Assert.Equal((0L, 5L, "Disposal", 2L, ""), (full.TaskTemplateId, full.TaskTypeId, full.TaskType, full.TaskSubTypeId, full.TaskSubType));
        var brief = Map(false);
        Assert.Equal(("", "Ann Lee", null), (brief.Message, brief.AssignedUsers.Single().Text, brief.Notes));
    }

    [Fact]
    public void ItemHistoryConverter_MapsTheItemThenSetsTheHistoryFields()
    {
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
        Assert.Equal(at, vm.TimeStamp.Value.UtcDateTime);
    }

    [Fact]
    public void ItemCaseConverter_ReadsCaseFieldsByNameAndSkipsUnreadableFormData()
    {
        using var connection = new SqliteConnection("DataSource=:memory:");
        connection.Open();
        var dbFactory = SqliteTrackerContext.Factory(connection);
        var json = new JsonConverter(dbFactory);
        var forms = new FormListConverter(null, new DataCache(dbFactory, new InMemoryMongoFactory(), json, new SingleServerMemoryCacheStrategy(), NullLogger<DataCache>.Instance));
        var mapper = Mapper((m, t) => t == typeof(ItemCaseViewModelListConverter) ? new ItemCaseViewModelListConverter(dbFactory, m, new PropUtils(), forms) : null);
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
        Assert.Equal((null, "", 0, 0), (vm.OffenseDate, vm.ReviewDateNotes, vm.Tags.Count, vm.FormDataParsed.Count));
    }

    [Fact]
    public async Task ItemTags_UpdateGoesToMongoAndTheElasticsearchIndex()
    {
        using var es = new ElasticsearchStandIn().Start();
        es.CreateIndex("people", StandInElasticSearchConfig.PeopleIndexBody);
        var mapper = Mapper();
        var config = new StandInElasticSearchConfig(es.Uri);
        var index = new EsUpdateHelper<ItemViewModelES>(config, mapper);
        var mongo = new InMemoryMongoFactory();
        var items = mongo.GetCollection<BsonDocument>("items");
        items.InsertOne(new BsonDocument { { "_id", 7L }, { "TagsAmount", 0 } });
        await index.AddDocAsync(new ItemViewModelES { Id = 7, Description = "Knife" });
        var helper = new ItemHelper(mongo, mapper, index, null, null, null, null, null, null, config, null, null, null, null);
        var tag = new BsonDocument { { "tagModelId", 3L }, { "Name", "Urgent" }, { "Color", "red" }, { "TagUsedBy", 1 }, { "Active", true } };

        await helper.UpdateItemTagsForESandMongo(new BsonDocument { { "_id", 7L }, { "Tags", new BsonArray { tag } }, { "TagsAmount", 1 } });

        var stored = (await index.GetESClient().GetAsync<ItemViewModelES>(7)).Source;
        Assert.Equal((3L, "Urgent", "red", TagUsedBy.Organization, true, 1, "Knife"),
            (stored.Tags.Single().tagModelId, stored.Tags[0].Name, stored.Tags[0].Color, stored.Tags[0].TagUsedBy, stored.Tags[0].Active, stored.TagsAmount, stored.Description));
        Assert.Equal(1, items.Find(Builders<BsonDocument>.Filter.Eq("_id", 7L)).Single()["TagsAmount"].AsInt32);
    }

    [Fact]
    public async Task ItemDocument_PartialIndexUpdateKeepsTheIndexedFieldsTheDocumentLacks()
    {
        using var es = new ElasticsearchStandIn().Start();
        es.CreateIndex("people", StandInElasticSearchConfig.PeopleIndexBody);
        var index = new EsUpdateHelper<ItemViewModelES>(new StandInElasticSearchConfig(es.Uri), Mapper());
        await index.AddDocAsync(new ItemViewModelES { Id = 8, Description = "Knife", Media = { 1, 2 }, DispositionAuthorizationStatusId = 1 });

        await index.UpdateDocAsync(new BsonDocument { { "_id", 8L }, { "DispositionAuthorizationStatusId", 3 }, { "SequentialCaseId", new BsonDocument("Section", 4) } });

        var stored = (await index.GetESClient().GetAsync<ItemViewModelES>(8)).Source;
        Assert.Equal((3L, "4", "Knife"), (stored.DispositionAuthorizationStatusId, stored.SequentialCaseId, stored.Description));
        Assert.Equal(new long[] { 1, 2 }, stored.Media);
    }
}
