/*
 * Runs the task helpers on an SQLite database, an in-memory Mongo, an outbox mail service and the
 * ElasticsearchStandIn class. TaskHelpers wires the task, attachment, disposition authorization
 * and item helpers together in the order each constructor needs. TasksTests seeds two
 * organizations, two users and three templates per test, then uses AddTask, Restrict, AddItem and
 * SeedUpdate to shape each scenario before checking the database, Mongo and the outbox.
 * TaskItemTests reuses the item fixture's documents, mapper and data cache to check the item text
 * written into task notes. The outbox is how mails are asserted: each mail a helper sends is
 * recorded there with its kind and context.
 */
using System.Globalization;
using AutoMapper;
using Core.Db;
using Core.Db.ElasticSearch;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Models.Enums;
using Core.Db.Mongo;
using Core.Helpers.AutoDispo;
using Core.Helpers.Auto_Disposition;
using Core.Helpers.Automapper;
using Core.Helpers.Enums;
using Core.Helpers.FieldsSettings;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Helpers;
using Core.Helpers.Mongo;
using Core.Helpers.People;
using Core.Helpers.Permissions;
using Core.Helpers.Tasks;
using Core.Helpers.Translations;
using Core.Helpers.Users;
using Microsoft.EntityFrameworkCore;
using MongoDB.Bson;
using MongoDB.Driver;
using Stubs.Elasticsearch;
using Stubs.Email;
using Stubs.Mongo;
using Xunit;

namespace Backend.Tests;

/// <summary>
/// The task classes and the item helper as the host joins them, on the test's database, Mongo, mapper and data cache; the
/// indexes are those of the Elasticsearch stand-in given, else of one stand-in that the tests whose paths never reach an index share.
/// </summary>
internal record TaskHelpers(CreateUpdateTaskHelper Tasks, TasksAttachments Attachments, DispoAuthHelper Dispo)
{
    /// <summary>
    /// Created once, on first use, and then reused by every test that passes no instance. Lazy's
    /// default thread-safe mode means concurrent tests still start only one server. The people
    /// index is created up front because paths that query people need it to exist.
    /// </summary>
    private static readonly Lazy<StandInElasticSearchConfig> SharedEs = new(() =>
    {
        var es = new ElasticsearchStandIn().Start();
        es.CreateIndex("people", StandInElasticSearchConfig.PeopleIndexBody);
        return new StandInElasticSearchConfig(es.Uri);
    });

    /// <summary>
    /// A null argument selects the shared server; otherwise the config points at the given
    /// instance's Uri.
    /// </summary>
    internal static IElasticSearchConfig Es(ElasticsearchStandIn es) => es == null ? SharedEs.Value : new StandInElasticSearchConfig(es.Uri);

    /// <summary>
    /// Builds the item helper with its own fields and permissions helpers. Both Elasticsearch
    /// update helpers share one config, so item and case updates go to the same server.
    /// </summary>
    internal static ItemHelper Items(Func<TrackerContext> dbFactory, IMongoFactory mongo, IMapper mapper, IDataCache dataCache, ElasticsearchStandIn es = null)
    {
        var (config, fields, permissions) = (Es(es), new OrganizationFieldsSettingsHelper(dbFactory), new PermissionsHelper(dbFactory));
        var clp = new CaseLevelPermissionsHelper(dbFactory, permissions);
        return new ItemHelper(mongo, mapper, new EsUpdateHelper<ItemViewModelES>(config, mapper), new EsUpdateHelper<CaseViewModelES>(config, mapper),
            new MongoItemHandler(mongo, mapper, dbFactory, dataCache, fields), dbFactory, fields, new TasksHelper(dbFactory, mongo, clp, new FormHelper(dbFactory, new JsonConverter(dbFactory))),
            new TranslationsHelperBase(dbFactory), config, new ItemStatusList(dbFactory), clp, permissions, dataCache);
    }

    /// <summary>
    /// Each later helper takes earlier ones, so the order is fixed: tasksHelper before permissions,
    /// permissions before attachments, attachments before dispo, and dispo before tasks. Every call
    /// builds new instances, so only the database factory, Mongo, the data cache, the outbox and
    /// the shared server carry state across calls.
    /// </summary>
    internal static TaskHelpers Build(Func<TrackerContext> dbFactory, InMemoryMongoFactory mongo, IMapper mapper, DataCache dataCache, OutboxEmailService outbox,
        ElasticsearchStandIn es = null)
    {
        var (config, translations, permissionsHelper, formHelper) = (Es(es), new TranslationsHelperBase(dbFactory), new PermissionsHelper(dbFactory), new FormHelper(dbFactory, new JsonConverter(dbFactory)));
        var clp = new CaseLevelPermissionsHelper(dbFactory, permissionsHelper);
        var tasksHelper = new TasksHelper(dbFactory, mongo, clp, formHelper);
        var permissions = new TasksPermissions(dbFactory, mongo, clp, tasksHelper, translations);
        var (notes, items) = (new NoteTaskHelper(dbFactory), Items(dbFactory, mongo, mapper, dataCache, es));
        // The attachments helper gets its own item handler and update helpers on the same config,
        // and the item helper built above, so attachment notes can read item text.
        var attachments = new TasksAttachments(dbFactory, mapper, mongo, clp, permissions, new FormatNoteTask(), translations, items, dataCache, new MongoCaseHandler(mongo, dataCache),
            new EsUpdateHelper<CaseViewModelES>(config, mapper), new PersonHelper(mongo), new MongoItemHandler(mongo, mapper, dbFactory, dataCache, new OrganizationFieldsSettingsHelper(dbFactory)),
            new EsUpdateHelper<ItemViewModelES>(config, mapper), tasksHelper, notes);
        // The disposition helper gets the same outbox as the task helper, so submission mails land
        // where the tests read them.
        var dispo = new DispoAuthHelper(dbFactory, mongo, attachments, outbox, new OfficeAutoDispositionReviewerHelper(dbFactory), items, tasksHelper, dataCache);
        var tasks = new CreateUpdateTaskHelper(outbox, permissionsHelper, tasksHelper, attachments, translations, permissions, new TasksLogHelper(dbFactory, translations, notes),
            formHelper, new FormTaskHelper(formHelper), new UserHelper(dbFactory), new AutoDispoHelper(dbFactory, translations), mapper, dispo);
        return new TaskHelpers(tasks, attachments, dispo);
    }
}

public class TasksTests : SqliteTests
{
    /// <summary>
    /// xUnit makes a new class instance for each test, so every test starts with empty collections
    /// and an empty outbox.
    /// </summary>
    private readonly InMemoryMongoFactory mongo = new();
    private readonly OutboxEmailService outbox = new();
    private readonly long orgId, otherOrgId, officeId, annId, bobId, generalTypeId, generalTemplateId, auditTemplateId, dispoTemplateId;
    /// <summary>
    /// Incremented before use in AddTask, so the first task gets the base date plus one day and
    /// each later task a later DateCreated.
    /// </summary>
    private int created;

    /// <summary>
    /// Org with users ann (the creator) and bob, task types General, Audit and Disposition Authorization with a
    /// template each (the last uses the disposition authorization actions); another org.
    /// </summary>
    public TasksTests()
    {
        using var db = dbFactory();
        // The second organization has no users or templates and serves only to check that lookups
        // are bounded by organization.
        var (org, office) = TrackerContextTests.AddOrganization(db);
        var (other, _) = TrackerContextTests.AddOrganization(db, "Other");
        var ann = TrackerContextTests.NewUser(org, office, "ann");
        var bob = TrackerContextTests.NewUser(org, office, "bob");
        db.Users.AddRange(ann, bob);
        // Only General sets EmailUser, and only Dispo sets UseDispositionAuthorizationActions,
        // which the disposition checks below depend on.
        var general = new TaskTemplate { Title = "General", OrganizationId = org.Id, EmailUser = true, TaskType = new TaskType { Name = "General", OrganizationId = org.Id } };
        var audit = new TaskTemplate { Title = "Audit", OrganizationId = org.Id, TaskType = new TaskType { Name = "Audit", OrganizationId = org.Id } };
        var dispo = new TaskTemplate { Title = "Dispo", OrganizationId = org.Id, UseDispositionAuthorizationActions = true,
            TaskType = new TaskType { Name = "Disposition Authorization", OrganizationId = org.Id } };
        db.TaskTemplates.AddRange(general, audit, dispo);
        // Item statuses are seeded by name only.
        db.Statuses.AddRange(new[] { "Checked In", "Checked Out", "Disposed" }.Select(n => new ItemStatus { Name = n }));
        // One save assigns every id, including each template's TaskTypeId from its nested
        // TaskType, which the fields below read.
        db.SaveChangesNoHistory();
        (orgId, otherOrgId, officeId, annId, bobId) = (org.Id, other.Id, office.Id, ann.Id, bob.Id);
        (generalTypeId, generalTemplateId, auditTemplateId, dispoTemplateId) = (general.TaskTypeId, general.Id, audit.Id, dispo.Id);
    }

    private long AddUser(TrackerContext db, string name)
    {
        // Saves at once so the new id can be returned; the user is placed in the seeded
        // organization and office.
        var user = TrackerContextTests.NewUser(db.Organizations.Find(orgId), db.Offices.Find(officeId), name);
        db.Users.Add(user);
        db.SaveChangesNoHistory();
        return user.Id;
    }

    /// <summary>
    /// Restricts the entities and gives ann a permission group on each that grants Tasks List and Create,
    /// not Update.
    /// </summary>
    private void Restrict(params (long id, PermissionsEntityType type)[] entities)
    {
        // The model and access type rows are seeded because the ACL rows reference them, and the
        // group is saved first so its id exists for those rows.
        using var db = dbFactory();
        var group = new Group { OrganizationId = orgId };
        db.AddRange(group, new ModelTypeModel { Id = (long)ModelType.Tasks }, new AccessTypeModel { Id = (long)AccessType.List }, new AccessTypeModel { Id = (long)AccessType.Create });
        db.SaveChangesNoHistory();
        // The grants sit at organization level, so ann's group allows task List and Create but has
        // no Update grant.
        db.AddRange(ACLOrganizations.Build(orgId, group.Id, (long)ModelType.Tasks, (long)AccessType.List, true), ACLOrganizations.Build(orgId, group.Id, (long)ModelType.Tasks, (long)AccessType.Create, true));
        foreach (var (id, type) in entities)
        {
            // Each entity is marked restricted, and only annId receives a permission on it, so any
            // other user is shut out of it.
            var entity = new CaseLevelPermissionsEntity { OrganizationId = orgId, EntityId = id, EntityType = type, IsEntityRestricted = true };
            db.AddRange(entity, new UserCaseLevelPermission { CaseLevelPermissionsEntity = entity, UserId = annId, PermissionGroupId = group.Id });
        }
        db.SaveChangesNoHistory();
    }

    private CaseLevelPermissionsHelper Clp() => new(dbFactory, new PermissionsHelper(dbFactory));

    /// <summary>
    /// The action id is a BsonValue so a test can store it as a long or as an int. In these tests
    /// an item stored with the int 5 counts as having no action set, while the long 5 counts as
    /// set.
    /// </summary>
    private void AddItem(long id, BsonValue dispositionActionId) => mongo.GetCollection<BsonDocument>("items")
        .InsertOne(new BsonDocument { { "_id", id }, { "CreatingOrgId", orgId }, { "DispositionAuthorizationActionId", dispositionActionId } });

    /// <summary>
    /// The data cache is built the way the host builds it, on this test's database and Mongo.
    /// </summary>
    private DataCache NewDataCache() => ItemMongoFixture.HostDataCache(dbFactory, mongo);

    private TaskHelpers NewTaskHelpers() => TaskHelpers.Build(dbFactory, mongo, AutomapperTests.Mapper(), NewDataCache(), outbox);

    private DispoAuthHelper NewDispoAuthHelper() => NewTaskHelpers().Dispo;

    private static TaskAttachment At(TaskAttachmentType type, long id) => new() { EntityType = type, EntityId = id };

    /// <summary>A task created by ann, each one a day after the one before.</summary>
    private long AddTask(string number, TskStatus status, long org, long templateId, params TaskAttachment[] attachments)
    {
        using var db = dbFactory();
        // Every task gets generalTypeId whatever template it uses, ann as its creator, and an
        // empty assignee list.
        var task = new Tsk
        {
            TaskNumber = number, Status = status, OrganizationId = org, OfficeId = officeId, TaskTypeId = generalTypeId, TaskTemplateId = templateId,
            User_Id = annId, DateCreated = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero).AddDays(++created),
            AssignedUsers = new List<TskUser>(), TaskAttachments = attachments.ToList()
        };
        db.Tsks.Add(task);
        db.SaveChangesNoHistory();
        return task.Id;
    }

    [Fact]
    public async Task ItemTaskCount_CountsTheItemsTasksInTheOrganizationWhateverTheirStatus()
    {
        // Item 101 has tasks A and B in orgId, one open and one closed. Task C is on another item
        // and task D in the other organization, so the expected count is 2.
        AddTask("A", TskStatus.New, orgId, generalTemplateId, At(TaskAttachmentType.Item, 101));
        AddTask("B", TskStatus.Closed, orgId, generalTemplateId, At(TaskAttachmentType.Item, 101), At(TaskAttachmentType.Person, 7));
        AddTask("C", TskStatus.New, orgId, generalTemplateId, At(TaskAttachmentType.Item, 202));
        AddTask("D", TskStatus.New, otherOrgId, generalTemplateId, At(TaskAttachmentType.Item, 101));
        var itemHelper = TaskHelpers.Items(dbFactory, mongo, AutomapperTests.Mapper(), NewDataCache());

        Assert.Equal(2, await itemHelper.GetItemTasksCount(101, orgId));
        Assert.Equal(0, await itemHelper.GetItemTasksCount(303, orgId));
    }

    [Fact]
    public async Task TasksHelper_MembersTheWebApiCalls()
    {
        var t1 = AddTask("T-1", TskStatus.New, orgId, generalTemplateId, At(TaskAttachmentType.Item, 101), At(TaskAttachmentType.Person, 7));
        var t2 = AddTask("T-2", TskStatus.Closed, orgId, auditTemplateId, At(TaskAttachmentType.Item, 101), At(TaskAttachmentType.Case, 501),
            At(TaskAttachmentType.Person, 7), At(TaskAttachmentType.Person, 8));
        var t3 = AddTask("T-3", TskStatus.New, orgId, generalTemplateId, At(TaskAttachmentType.Item, 102));
        using (var db = dbFactory())
        {
            // Bob is assigned to t1 only.
            db.Add(new TskUser { Tsk_Id = t1, User_Id = bobId });
            db.Add(new ModelTypeModel { Id = 1, Name = "Cases" });
            // The select field color has a single option, 1 labelled Red.
            var form = new Form { Name = "Case", OrganizationId = orgId, ModelTypeId = 1,
                Schema = """{"fields":[{"name":"color","type":"selectlist","options":[{"value":"1","text":"Red"}]}]}""" };
            // T1's form values are color "1" and size 2, of which only color is asked for below.
            db.Add(new TskForm { TskId = t1, Form = form, FormValues = new List<TskFormValue>
            {
                new() { FieldName = "color", FieldType = FormFieldType.SelectList, StringField = "1" }, new() { FieldName = "size", FieldType = FormFieldType.Number, NumberField = 2 }
            } });
            db.SaveChangesNoHistory();
        }
        // Case 501 is in orgId, holds item 101 and has bob as officer. Case 502 is in the other
        // organization, and case 503 stores its form data as a JSON string rather than a document.
        mongo.GetCollection<BsonDocument>("cases").InsertMany(new[]
        {
            new BsonDocument { { "_id", 501L }, { "OrganizationId", orgId }, { "Items", new BsonArray { 101L } }, { "CaseOfficerIds", new BsonArray { bobId } },
                { "FormData", new BsonArray { new BsonDocument("Data", new BsonDocument("color", "1")) } } },
            new BsonDocument { { "_id", 502L }, { "OrganizationId", otherOrgId }, { "FormData", new BsonArray { new BsonDocument("Data", new BsonDocument("color", "2")) } } },
            new BsonDocument { { "_id", 503L }, { "OrganizationId", orgId }, { "FormData", new BsonArray { new BsonDocument("Data", "{\"color\":\"3\"}") } } }
        });
        // Item 101 stores its action id as a long and item 102 as an int, which decides the
        // AllItemsActionsSet results below.
        mongo.GetCollection<BsonDocument>("items").InsertMany(new[]
        {
            new BsonDocument { { "_id", 101L }, { "CreatingOrgId", orgId }, { "PrimaryCaseOfficerIds", new BsonArray { bobId, annId } }, { "DispositionAuthorizationActionId", 5L } },
            new BsonDocument { { "_id", 102L }, { "CreatingOrgId", orgId }, { "DispositionAuthorizationActionId", 5 } }
        });
        // After this, only ann has a permission on t2.
        Restrict((t2, PermissionsEntityType.Task));
        var helper = new TasksHelper(dbFactory, mongo, Clp(), new FormHelper(dbFactory, new JsonConverter(dbFactory)));

        Assert.Equal(new[] { "1" }, await helper.GetCustomFieldValues(new Tsk { Id = t1 }, "color"));
        // Case 502 is dropped by organization, and case 503's JSON string is parsed, giving "3".
        Assert.Equal(new[] { "1", "3" }, await helper.GetCustomFieldValues(new List<long> { 501, 502, 503 }, TaskAttachmentType.Case, "color", orgId));
        // "1" is turned into its option text, while "9" matches no option and comes back
        // unchanged.
        Assert.Equal(new[] { "Red", "9" }, await helper.GetCustomFieldValuesNames(new List<string> { "1", "9" }, "color", orgId));
        // Only t1 is open on item 101 with bob assigned; t2 is closed.
        Assert.Equal(1, await helper.GetEntityTasksCount(101, TaskAttachmentType.Item, false, "bob", null, null, orgId));
        Assert.Equal(1, await helper.GetEntityTasksCount(101, TaskAttachmentType.Item, null, null, generalTypeId, null, orgId));
        // Case 501 holds item 101, which t1 and t2 both have attached, so the count is 2.
        Assert.Equal(2, await helper.CountCaseItemsTasks(501, orgId));
        using (var db = dbFactory())
        {
            // With true and the "T-" filter, only the closed t2 is returned for case 501's items.
            Assert.Equal(new[] { t2 }, helper.GetCaseItemsTasksAttachments(db, 501, true, "T-", orgId).Select(a => a.TaskId).ToArray());
            Assert.Equal("T-2", helper.SortTasksByType(db.Tsks, true, 0).Select(t => t.TaskNumber).First());
        }
        // With a page size of 1 in the order T-2 then T-1 (seen below), page 2 holds T-1.
        var page = await helper.GetEntityTasksPage(101, TaskAttachmentType.Item, new TaskPaginationInfo { PageNumber = 2, PageSize = 1 }, orgId, annId, true);
        Assert.Equal("T-1", page.Single().TaskNumber);
        var forbidden = await helper.GetEntityTasksPage(101, TaskAttachmentType.Item, new TaskPaginationInfo { PageNumber = 1, PageSize = 10 }, orgId, bobId, false);
        // Bob has no permission on the restricted t2, so it is kept in the list but marked
        // forbidden rather than removed.
        Assert.Equal(new[] { ("T-2", true), ("T-1", false) }, forbidden.Select(t => (t.TaskNumber, t.IsForbidden)));
        // The number is only found within the task's own organization; the other organization gets
        // null.
        Assert.Equal(("T-1", null), (await helper.GetTaskNumber(t1, orgId), await helper.GetTaskNumber(t1, otherOrgId)));
        // The first call moves t1 to InProgress (checked at the end) and returns true. A second
        // call on t1 returns false once it has left New, and the closed t2 gives false.
        Assert.Equal((true, false, false), (await helper.UpdateTaskStatus(t1, orgId), await helper.UpdateTaskStatus(t1, orgId), await helper.UpdateTaskStatus(t2, orgId)));
        // Emails come from case 501's officers and item 101's primary officers, where bob appears
        // twice but is listed once.
        Assert.Equal(new[] { "ann@example.org", "bob@example.org" }, (await helper.GetTaskOfficersEmails((int)t2)).Order());
        // T1's item stores a long action id and t3's item an int, giving true and false.
        Assert.Equal((true, false), (await helper.AllItemsActionsSet(t1), await helper.AllItemsActionsSet(t3)));

        // Person 7's attachments move to person 8. T2 had both people and ends with a single
        // attachment to 8.
        await helper.UpdateTasksForMergedPeople(8, 7);
        using var check = dbFactory();
        Assert.Equal(new[] { (t1, 8L), (t2, 8L) }, check.TaskAttachments.Where(a => a.EntityType == TaskAttachmentType.Person)
            .AsEnumerable().Select(a => (a.TaskId, a.EntityId)).Order());
        Assert.Equal(TskStatus.InProgress, check.Tsks.Find(t1).Status);
    }

    [Fact]
    public async Task NoteTaskHelper_PostsTheApprovalDecisionAsASystemNote()
    {
        var task = AddTask("T-1", TskStatus.Approved, orgId, generalTemplateId);
        var helper = new NoteTaskHelper(dbFactory);

        await helper.PostNoteTaskApproval(new DispoAuthApprovalRequest { TaskId = task }, true, annId, orgId, officeId);
        await helper.PostNoteTaskApproval(new DispoAuthApprovalRequest { TaskId = task }, false, annId, orgId, officeId);
        // A call for the other organization adds no note, so only two notes exist.
        await helper.PostNoteTaskApproval(new DispoAuthApprovalRequest { TaskId = task }, true, annId, otherOrgId, officeId);

        using var db = dbFactory();
        var notes = db.NoteTasks.Include(n => n.Histories).OrderBy(n => n.Id).ToList();
        // Ordered by id, the notes are the approval, then the rejection.
        Assert.Equal(new[] { "Approved for Disposition", "Rejected for Disposition" }, notes.Select(n => n.Text));
        // Each note points at the task both as TskId and EntityId, is a system note, and has one
        // history entry with the same text.
        Assert.All(notes, n => Assert.Equal((task, task, TskSource.System, n.Text), (n.TskId, n.EntityId, n.Source.Value, n.Histories.Single().Text)));
    }

    [Fact]
    public async Task SubmitToSupervisor_AssignsTheSupervisorNotesItAndNotifies()
    {
        long sueId;
        using (var db = dbFactory())
        {
            sueId = AddUser(db, "sue");
            // Sue is set as ann's supervisor in orgId, which submission needs.
            db.UserSupervisors.Add(new UserSupervisor { UserId = annId, SupervisorUserId = sueId, OrganizationId = orgId });
            db.SaveChangesNoHistory();
        }
        var task = AddTask("T-1", TskStatus.New, orgId, dispoTemplateId, At(TaskAttachmentType.Item, 101));
        AddItem(101, 5L);

        // Null means the submission passed every check.
        Assert.Null(await NewDispoAuthHelper().SubmitTaskToSupervisor(task, orgId, officeId, annId));

        using var check = dbFactory();
        var saved = check.Tsks.Include(t => t.AssignedUsers).Include(t => t.DispositionAuthorizationTaskSupervisors).Include(t => t.Notes).Single(t => t.Id == task);
        // The task goes to PendingApproval, the supervisor becomes its only assignee, and one
        // supervisor row is recorded.
        Assert.Equal((TskStatus.PendingApproval, sueId, 1), (saved.Status, saved.AssignedUsers.Single().User_Id, saved.DispositionAuthorizationTaskSupervisors.Count));
        Assert.Equal(("Submitted for Disposition", TskSource.System), (saved.Notes.Single().Text, saved.Notes.Single().Source.Value));
        // One mail is queued to the supervisor, carrying the task number.
        Assert.Equal(("SendTaskNotificationToSupervisor", "T-1"), (outbox.Outbox.Single().Kind, outbox.Outbox.Single().TaskNumber));
    }

    [Fact]
    public async Task SubmitToAuthReviewers_MailsTheDefaultOfficesGroupAndMarksTheTask()
    {
        long raeId, rexId;
        using (var db = dbFactory())
        {
            (raeId, rexId) = (AddUser(db, "rae"), AddUser(db, "rex"));
            var group = new UserGroup { Name = "Reviewers", OrganizationId = orgId, Users = new List<UserGroupUser> { new() { User_Id = raeId }, new() { User_Id = rexId } } };
            db.UserGroups.Add(group);
            db.SaveChangesNoHistory();
            // The office is active, is the default task-from office, and names the reviewers
            // group, which is where the reviewer addresses come from.
            db.Offices.Add(new Office { Name = "HQ", OrganizationId = orgId, Active = true, IsDefaultTaskFrom = true, GeneralTaskFromUserGroupId = group.Id });
            db.SaveChangesNoHistory();
        }
        // Only an approved task may be sent for auth review.
        var task = AddTask("T-1", TskStatus.Approved, orgId, dispoTemplateId, At(TaskAttachmentType.Item, 101));
        AddItem(101, 5L);

        // Null means success; the task is flagged as submitted and one mail goes to both group
        // members.
        Assert.Null(await NewDispoAuthHelper().SubmitTaskToAuthReviewer(task, orgId, officeId, true));

        using var check = dbFactory();
        Assert.True(check.Tsks.Find(task).IsSubmittedForAuthReview);
        var mail = outbox.Outbox.Single();
        Assert.Equal(("SendTaskApprovedForDispoNotificationToAuthReviewers", "T-1"), (mail.Kind, mail.TaskNumber));
        Assert.Equal(new[] { "rae@example.org", "rex@example.org" }, mail.To.Order());
    }

    [Fact]
    public async Task DispoAuth_StopsAtTheFirstFailingCheckAndSendsNothing()
    {
        var general = AddTask("T-1", TskStatus.Approved, orgId, generalTemplateId);
        var unset = AddTask("T-2", TskStatus.New, orgId, dispoTemplateId, At(TaskAttachmentType.Item, 102));
        var noSupervisor = AddTask("T-3", TskStatus.New, orgId, dispoTemplateId, At(TaskAttachmentType.Item, 101));
        var approved = AddTask("T-4", TskStatus.Approved, orgId, dispoTemplateId, At(TaskAttachmentType.Item, 101));
        AddItem(101, 5L);
        AddItem(102, 5);
        var helper = NewDispoAuthHelper();

        // Each call below trips a different check. Looking the task up in the other organization
        // fails first.
        Assert.Equal("Task not found", await helper.SubmitTaskToSupervisor(general, otherOrgId, officeId, annId));
        // The General template does not use disposition authorization actions.
        Assert.Equal("Task does not use Disposition Authorization Actions", await helper.SubmitTaskToSupervisor(general, orgId, officeId, annId));
        // Item 102 stores its action id as an int, so it counts as unset.
        Assert.Equal("Please set Disposition Authorization Actions for all Items", await helper.SubmitTaskToSupervisor(unset, orgId, officeId, annId));
        // No supervisor is seeded in this test.
        Assert.Equal("User does not have any supervisor assigned", await helper.SubmitTaskToSupervisor(noSupervisor, orgId, officeId, annId));
        // T-3 is still New, which is neither approved nor allowed for auth review.
        Assert.Equal("Unapproved/Submitted task cannot be sent for auth review", await helper.SubmitTaskToAuthReviewer(noSupervisor, orgId, officeId, true));
        // T-4 is approved, but no default office with a reviewer group exists here.
        Assert.StartsWith("No reviewer found", await helper.SubmitTaskToAuthReviewer(approved, orgId, officeId, true));
        // No failed check queues a mail or sets the review flag.
        Assert.Empty(outbox.Outbox);
        using var check = dbFactory();
        Assert.False(check.Tsks.Find(approved).IsSubmittedForAuthReview);
    }

    [Fact]
    public async Task TasksPermissions_MembersTheWebApiCalls()
    {
        var mine = AddTask("T-1", TskStatus.New, orgId, generalTemplateId);
        var other = AddTask("T-2", TskStatus.New, otherOrgId, generalTemplateId);
        var open = AddTask("T-3", TskStatus.New, orgId, generalTemplateId);
        // The restricted task and item 101 are visible only to ann; the open task and items 202
        // and 203 stay unrestricted.
        Restrict((mine, PermissionsEntityType.Task), (101, PermissionsEntityType.Item));
        var clp = Clp();
        var permissions = new TasksPermissions(dbFactory, mongo, clp, new TasksHelper(dbFactory, mongo, clp, new FormHelper(dbFactory, new JsonConverter(dbFactory))), new TranslationsHelperBase(dbFactory));
        var typeahead = new[] { mine, open }.Select(id => new TypeaheadResult<long> { Id = id }).ToList();
        TaskAttachment[] Items(params long[] ids) => ids.Select(id => At(TaskAttachmentType.Item, id)).ToArray();

        Assert.Equal((true, false), (await permissions.IsUserOwnerTask(mine, annId, orgId), await permissions.IsUserOwnerTask(mine, bobId, orgId)));
        // Every id must be a task ann created in orgId; a repeated id passes, and a task of the
        // other organization fails.
        Assert.Equal((true, false), (await permissions.IsUserOwnerTask(new[] { mine, mine }, annId, orgId), await permissions.IsUserOwnerTask(new[] { mine, other }, annId, orgId)));
        // Bob loses the restricted task, while ann keeps both results.
        Assert.Equal(new[] { open }, (await permissions.RemoveRestrictedTypeaheadResults(typeahead, bobId, orgId)).Select(t => t.Id));
        Assert.Equal(2, (await permissions.RemoveRestrictedTypeaheadResults(typeahead, annId, orgId)).Count);
        // Ann's group grants no Update, so any restricted task in the set blocks mass update, and
        // a set of open tasks alone passes.
        Assert.Equal((false, true), (await permissions.CanMassUpdateTasks(annId, orgId, new[] { mine, open }), await permissions.CanMassUpdateTasks(annId, orgId, new[] { open })));
        // Creating an attachment on restricted item 101 passes because the group grants Create.
        Assert.Equal("", await permissions.AttachmentsCanBeCreated(Items(101), annId, orgId, false, 0));
        // Updating it fails without the fourth argument. With it true, the lone item passes, but
        // beside another item the multiple-attachments key is returned.
        Assert.Equal("TASK.CLP.ERROR.NO_PERMISSION", await permissions.AttachmentsCanBeUpdated(Items(101), annId, orgId, false, 0));
        Assert.Equal("", await permissions.AttachmentsCanBeUpdated(Items(101), annId, orgId, true, 0));
        Assert.Equal("TASK.CLP.ERROR.MULTIPLE_ATTACHMENTS", await permissions.AttachmentsCanBeUpdated(Items(101, 202), annId, orgId, true, 0));
        // Unrestricted items pass even without the flag.
        Assert.Equal("", await permissions.AttachmentsCanBeUpdated(Items(202, 203), annId, orgId, false, 0));
    }

    [Fact]
    public void TasksLogHelper_NamesANewlyAssignedUser()
    {
        var helper = new TasksLogHelper(dbFactory, new TranslationsHelperBase(dbFactory), new NoteTaskHelper(dbFactory));
        var before = new EditedTaskBasicInfo { AssignedUserIds = new List<long> { annId } };
        var after = new EditedTaskBasicInfo { AssignedUserIds = new List<long> { annId, bobId } };

        // Only a user present in the new assignee list and not in the old one adds a sentence,
        // naming the user's full name after the given prefix.
        Assert.Equal("Log. bob Tester added to Users List. ", helper.GetUserFormattedTaskLogMessage(bobId, "Log. ", before, after));
        Assert.Equal("Log. ", helper.GetUserFormattedTaskLogMessage(annId, "Log. ", before, after));
    }

    [Fact]
    public async Task Reassign_ReplacesTheAssigneesReopensTheTaskAndLogsWhy()
    {
        var task = AddTask("T-1", TskStatus.Escalated, orgId, generalTemplateId);
        using (var db = dbFactory())
        {
            // Ann is the current assignee, so the reassignment replaces her.
            db.Add(new TskUser { Tsk_Id = task, User_Id = annId });
            db.SaveChangesNoHistory();
        }
        var helper = NewTaskHelpers().Tasks;

        using (var db = dbFactory())
        {
            // The assignees, groups and template are loaded with the task because the reassignment
            // reads them.
            var taskFromDb = db.Tsks.Include(t => t.TaskTemplate).Include(t => t.AssignedUsers).Include(t => t.UserGroups).Single(t => t.Id == task);
            var model = new ReassignTaskModel { Id = task, AssignedUserIds = new() { bobId }, UserGroupIds = new(), ReassignReason = "Out of office" };
            // An empty string means success.
            Assert.Equal("", await helper.TaskReassign(db, model, taskFromDb, orgId, officeId, annId, 0));
        }

        using var check = dbFactory();
        var saved = check.Tsks.Include(t => t.AssignedUsers).Include(t => t.Notes).Single(t => t.Id == task);
        // Bob replaces ann as the only assignee, and the task moves to PendingApproval.
        Assert.Equal((TskStatus.PendingApproval, bobId), (saved.Status, saved.AssignedUsers.Single().User_Id));
        // The log lists the new users and the reason. It is saved as a system note and sent as the
        // mail's note context.
        const string log = "Task was Reassigned and Opened. Users List: bob Tester. Reason for Reassignment: Out of office. ";
        Assert.Equal((log, TskSource.System), (saved.Notes.Single().Text, saved.Notes.Single().Source.Value));
        var mail = outbox.Outbox.Single();
        // The mail carries the old and the new assignee lists.
        Assert.Equal(("SendTaskEmailFormattedNotifications", log, annId, bobId), (mail.Kind, mail.NoteContext, mail.OldValues.AssignedUserIds.Single(), mail.NewValues.AssignedUserIds.Single()));
    }

    [Fact]
    public async Task ItemTaskList_PagesTheItemsOpenTasksTenAtATime()
    {
        // Eleven open tasks plus one closed one on the same item.
        for (var i = 1; i <= 11; i++)
            AddTask($"T-{i}", TskStatus.New, orgId, generalTemplateId, At(TaskAttachmentType.Item, 101));
        AddTask("T-12", TskStatus.Closed, orgId, generalTemplateId, At(TaskAttachmentType.Item, 101));
        var itemHelper = TaskHelpers.Items(dbFactory, mongo, AutomapperTests.Mapper(), NewDataCache());

        var list = await itemHelper.GetTasks(101, new TasksListRequest { IsClosed = false, PageNumber = 2 }, annId, orgId);

        var page = list.PaginationInfo;
        // The page size is 10 whatever the request asks. The closed task is left out of the count,
        // so 11 open tasks make 2 pages and page 2 holds one task.
        Assert.Equal((2, 10, 11, 2), (page.PageNumber, page.PageSize, page.TotalCount, page.TotalPages));
        Assert.StartsWith("T-", list.Tasks.Single().TaskNumber);
    }

    /// <summary>
    /// Auto-disposition on, a task by ann with case 501 attached, form F (text "notes", number "count"), and an update
    /// by ann that keeps the case and assigns bob.
    /// </summary>
    private (long task, long formId, EditedTaskBasicInfo update) SeedUpdate(DateTime reviewDate, string field, object value)
    {
        long formId;
        using (var db = dbFactory())
        {
            // Auto-disposition is switched on, so the update also handles the review date and logs
            // its change.
            db.Organizations.Find(orgId).IsAutoDispositionOn = true;
            db.Add(new ModelTypeModel { Id = 1, Name = "Tasks" });
            // Form F holds a text field "notes" and a number field "count", which the error cases
            // below rely on.
            var form = new Form { Name = "F", OrganizationId = orgId, ModelTypeId = 1,
                Schema = """{"fields":[{"name":"notes","type":"text","displayName":"Notes"},{"name":"count","type":"number","displayName":"Count"}]}""" };
            db.Forms.Add(form);
            db.SaveChangesNoHistory();
            formId = form.Id;
        }
        var task = AddTask("T-1", TskStatus.New, orgId, generalTemplateId, At(TaskAttachmentType.Case, 501));
        // The attached case exists in Mongo so the update can find it.
        mongo.GetCollection<BsonDocument>("cases").InsertOne(new BsonDocument { { "_id", 501L }, { "OrganizationId", orgId }, { "CaseNumber", "C-1" } });
        // The update keeps case 501, assigns bob, and sets a fixed due date, the given review date
        // and one value for the given field of F.
        var update = new EditedTaskBasicInfo
        {
            Id = task, Title = "Check", TaskTemplateId = generalTemplateId, AssignedUserIds = new() { bobId }, DueDate = new DateTimeOffset(2026, 4, 1, 0, 0, 0, TimeSpan.Zero),
            ReviewDate = reviewDate, TaskAttachments = new List<TaskAttachment> { new() { TaskId = task, EntityId = 501, EntityType = TaskAttachmentType.Case } },
            FormData = new List<FormDatumTask> { new() { FormId = formId, Data = new Dictionary<string, object> { { field, value } } } }
        };
        return (task, formId, update);
    }

    private async Task<string> PerformUpdate(long task, EditedTaskBasicInfo update, long? userId = null)
    {
        var helper = NewTaskHelpers().Tasks;
        using var db = dbFactory();
        // Assignees, groups, forms and their values are loaded with the task because the update
        // compares them against the new values.
        var taskFromDb = db.Tsks.Include(t => t.AssignedUsers).Include(t => t.UserGroups).Include(t => t.Forms).ThenInclude(f => f.FormValues).Single(t => t.Id == task);
        // The acting user defaults to ann, the creator; the update tests pass bob to act as a
        // non-creator.
        return await helper.PerformUpdateTask(db, update, taskFromDb, false, false, orgId, officeId, userId ?? annId, false, false, 0);
    }

    [Fact]
    public async Task UpdateTask_SavesTheDueDateAndFormValueLogsTheChangesAndMailsThem()
    {
        // Ten days ahead keeps the review date clear of the past-date check.
        var reviewDate = DateTime.UtcNow.Date.AddDays(10);
        var (task, formId, update) = SeedUpdate(reviewDate, "notes", "abc");

        Assert.Equal("", await PerformUpdate(task, update));

        using var check = dbFactory();
        var saved = check.Tsks.Include(t => t.Notes).Include(t => t.Forms).ThenInclude(f => f.FormValues).Single(t => t.Id == task);
        // The due date and the notes value of F are both saved.
        Assert.Equal(new DateTimeOffset(2026, 4, 1, 0, 0, 0, TimeSpan.Zero), saved.DueDate);
        Assert.Equal((formId, "notes", "abc"), (saved.Forms.Single().FormId, saved.Forms.Single().FormValues.Single().FieldName, saved.Forms.Single().FormValues.Single().StringField));
        // Old values were empty, so each line reads from "" to the new value in invariant
        // MM/dd/yyyy format, and lines are separated by <br>.
        var log = $"Task Due Date was changed from \"\" to \"04/01/2026\"<br>Case Review Date was changed from \"\" to \"{reviewDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)}\"<br>";
        Assert.Equal((log, TskSource.System), (saved.Notes.Single().Text, saved.Notes.Single().Source.Value));
        // The mail context adds the form field change, named by its display name, which the saved
        // note leaves out.
        Assert.Equal(log + "Notes was changed from \"\" to \"abc\"<br>", outbox.Outbox.Single().NoteContext);
    }

    [Fact]
    public async Task UpdateTask_KeepsTheTemplateThatANonCreatorAsksToChange()
    {
        var (task, _, update) = SeedUpdate(DateTime.UtcNow.Date.AddDays(10), "notes", "abc");
        // Bob is not the creator, so his request to switch to the Audit template is ignored while
        // the rest of the update succeeds.
        update.TaskTemplateId = auditTemplateId;

        Assert.Equal("", await PerformUpdate(task, update, bobId));

        using var check = dbFactory();
        Assert.Equal(generalTemplateId, check.Tsks.Single(t => t.Id == task).TaskTemplateId);
    }

    [Theory]
    [InlineData(-1, "notes", "abc", "Review Date cannot be in the past")]
    [InlineData(1, "colour", "red", "Field colour not found in form F")]
    [InlineData(1, "count", "many", "Value \"many\" of field count in form F is not valid")]
    public async Task UpdateTask_ReturnsTheFirstReviewDateOrFormDataError(int reviewInDays, string field, string value, string error)
    {
        var (task, _, update) = SeedUpdate(DateTime.UtcNow.Date.AddDays(reviewInDays), field, value);
        using (var db = dbFactory())
        {
            // Ann is assigned beforehand, so still finding only ann afterwards shows the
            // assignment of bob was not saved.
            db.Add(new TskUser { Tsk_Id = task, User_Id = annId });
            db.SaveChangesNoHistory();
        }

        Assert.Equal(error, await PerformUpdate(task, update));
        Assert.Empty(outbox.Outbox);
        using var check = dbFactory();
        Assert.Equal(new[] { annId }, check.Tsks.Include(t => t.AssignedUsers).Single(t => t.Id == task).AssignedUsers.Select(u => u.User_Id));
    }
}

/// <summary>
/// The task jobs that show items in their notes, on the item fixture (its item map, data cache and case 1307)
/// with a General template of org A and a second user, Bob.
/// </summary>
public class TaskItemTests : ItemMongoFixture
{
    /// <summary>
    /// A fixed id so the expected assignee and recipient can be written as constants.
    /// </summary>
    private const long BobId = 1441;
    private readonly OutboxEmailService outbox = new();
    private readonly long templateId;

    public TaskItemTests()
    {
        using var db = dbFactory();
        db.Users.Add(new User { Id = BobId, FirstName = "Bob", LastName = "Ray", UserName = "bob", Email = "bob@example.org", OrganizationId = orgA, OfficeId = officeA, Active = true });
        var template = new TaskTemplate { Title = "General", OrganizationId = orgA, EmailUser = true, TaskType = new TaskType { Name = "General", OrganizationId = orgA } };
        db.TaskTemplates.Add(template);
        db.SaveChangesNoHistory();
        templateId = template.Id;
    }

    /// <summary>
    /// Without an instance the helpers use the shared Elasticsearch server; only the disposition
    /// test passes its own.
    /// </summary>
    private TaskHelpers NewTaskHelpers(ElasticsearchStandIn es = null) => TaskHelpers.Build(dbFactory, mongo, mapper, dataCache, outbox, es);

    [Fact]
    public async Task CreateTask_SavesANewTaskNotesTheAttachedItemAndMailsTheAssignee()
    {
        Items.InsertOne(NewItem(1401, orgA));
        var helper = NewTaskHelpers().Tasks;
        var newTask = new NewTaskBasicInfo { Title = "Check", TaskTemplateId = templateId, AssignedUserIds = new() { BobId }, UserGroupIds = new(),
            TaskAttachments = new List<TaskAttachment> { new() { EntityId = 1401, EntityType = TaskAttachmentType.Item } } };

        using var context = dbFactory();
        // The precheck resolves the assigned users and groups, which SaveNewTask then takes as
        // arguments.
        var (error, users, groups) = await helper.PrecheckNewTask(newTask, context, userId, orgA, officeA, true, 0);
        Assert.Equal(("", BobId), (error, users.Single().Id));
        var id = await helper.SaveNewTask(newTask, context, userId, orgA, officeA, 0, users, groups);

        using var check = dbFactory();
        var task = check.Tsks.Include(t => t.TaskAttachments).Include(t => t.Notes).Single(t => t.Id == id);
        Assert.Equal(TskStatus.New, task.Status);
        // The number is the organization, office and creating user ids, joined by dashes and
        // followed by 17 digits.
        Assert.Matches($"^{orgA}-{officeA}-{userId}-\\d{{17}}$", task.TaskNumber);
        Assert.Equal((1401L, TaskAttachmentType.Item), (task.TaskAttachments.Single().EntityId, task.TaskAttachments.Single().EntityType));
        // The category name comes from DataCache's process-wide cache, which other test classes fill from their own databases.
        var note = task.Notes.Single();
        // The note counts the attached entities and describes the item from its Mongo document.
        Assert.Matches(@"^1 Entities Attached<br>Attach Item Knife 1401  - orgNumber 1401 \(\w*\) Task$", note.Text);
        Assert.Equal(TskSource.System, note.Source);
        var mail = outbox.Outbox.Single();
        // One mail goes to the assignee, and its attachments context equals the note text.
        Assert.Equal(("SendTaskEmailNotifications", "bob@example.org", note.Text), (mail.Kind, mail.To.Single(), mail.AttachmentsContext));
    }

    [Fact]
    public async Task DispoActionNote_NamesTheItemAndItsNewAction()
    {
        Items.InsertOne(NewItem(1402, orgA));
        long taskId, actionId;
        using (var db = dbFactory())
        {
            var action = new DispositionAuthorizationAction { Name = "Destroy", Active = true };
            // The task is saved with the General template's type and no attachments; the item is
            // named in the note only through the action call.
            var task = new Tsk { TaskNumber = "T-1", OrganizationId = orgA, OfficeId = officeA, TaskTypeId = db.TaskTemplates.Find(templateId).TaskTypeId, DateCreated = DateTimeOffset.UtcNow };
            db.AddRange(action, task);
            db.SaveChangesNoHistory();
            (taskId, actionId) = (task.Id, action.Id);
        }

        // Only the item's _id is passed in; the description comes from the item stored in Mongo.
        await NewTaskHelpers().Attachments.AddDispoAuthActionNote(new DispoAuthItemActionsView { ItemId = 1402, TaskId = taskId, ActionId = actionId }, orgA, officeA, userId,
            new BsonDocument("_id", 1402L));

        using var check = dbFactory();
        var note = check.NoteTasks.Single(n => n.TskId == taskId);
        Assert.Matches(@"^Item Knife 1402  - orgNumber 1402 \(\w*\) - Disposition Authorization Action set to Destroy$", note.Text);
        Assert.Equal(TskSource.System, note.Source);
    }

    [Fact]
    public async Task TaskAttachments_NameTheItemsErrorCorrectionAction()
    {
        Items.InsertOne(NewItem(1404, orgA));
        // The action reaches the database through the attachment, so saving the task also assigns
        // its id.
        var action = new TaskAction { Name = "Package Must be Sealed", OrganizationId = orgA };
        var task = new Tsk { TaskNumber = "T-1", OrganizationId = orgA, OfficeId = officeA, DateCreated = DateTimeOffset.UtcNow,
            TaskAttachments = new List<TaskAttachment> { new() { EntityId = 1404, EntityType = TaskAttachmentType.Item, TaskAction = action } } };
        using (var db = dbFactory())
        {
            task.TaskTypeId = db.TaskTemplates.Find(templateId).TaskTypeId;
            db.Add(task);
            db.SaveChangesNoHistory();
        }

        var attachment = Assert.Single(await NewTaskHelpers().Attachments.GetTaskAttachments(task.Id, orgA, userId, false, false));

        // The attachment reports the item id with its error correction action's id and name.
        Assert.Equal((1404L, action.Id, "Package Must be Sealed"), (attachment.Id, attachment.ErrorCorrectionActionId, attachment.ErrorCorrectionAction));
    }

    [Fact]
    public async Task SetTaskAttachments_NotesOnlyTheItemsAttachedOrDetachedAndEmptiesARestrictedTask()
    {
        Items.InsertMany(new[] { NewItem(1405, orgA), NewItem(1406, orgA), NewItem(1407, orgA) });
        // The task starts with items 1405 and 1406 attached.
        var task = new Tsk { TaskNumber = "T-1", OrganizationId = orgA, OfficeId = officeA, DateCreated = DateTimeOffset.UtcNow, TaskTemplateId = templateId,
            TaskAttachments = new List<TaskAttachment> { new() { EntityId = 1405, EntityType = TaskAttachmentType.Item }, new() { EntityId = 1406, EntityType = TaskAttachmentType.Item } } };
        using (var db = dbFactory())
        {
            task.TaskTypeId = db.TaskTemplates.Find(templateId).TaskTypeId;
            db.Add(task);
            db.SaveChangesNoHistory();
        }
        var attachments = NewTaskHelpers().Attachments;
        List<TaskAttachment> Attached(params long[] ids) => ids.Select(id => new TaskAttachment { TaskId = task.Id, EntityId = id, EntityType = TaskAttachmentType.Item }).ToList();

        // AppendOnly keeps 1406 and adds only 1407, the one item not already attached, which is
        // all the note lists.
        Assert.Matches(@"^1 Entities Attached<br>Attach Item Knife 1407 [^<,]* Task$",
            await attachments.SetTaskAttachments(task.Id, AttachmentsMode.AppendOnly, Attached(1405, 1407), false, false, userId, orgA, officeA, 0));
        // Overwrite with 1405 alone detaches 1406 and 1407, and the note lists both.
        Assert.Matches(@"^2 Entities Detached<br>Detach Items Knife 1406 [^<]*, Knife 1407 [^<,]* Task$",
            await attachments.SetTaskAttachments(task.Id, AttachmentsMode.Overwrite, Attached(1405), false, false, userId, orgA, officeA, 0));
        // With both flags true, an empty overwrite still detaches the last item and leaves the
        // task with no attachments.
        Assert.StartsWith("1 Entities Detached", await attachments.SetTaskAttachments(task.Id, AttachmentsMode.Overwrite, Attached(), true, true, userId, orgA, officeA, 0));

        using var check = dbFactory();
        Assert.Empty(check.Tsks.Include(t => t.TaskAttachments).Single(t => t.Id == task.Id).TaskAttachments);
    }

    [Fact]
    public async Task CreateTask_OnADispoAuthTemplateMarksTheAttachedPendingItemNotApprovedAndKeepsItsHiddenFields()
    {
        // This test needs its own index holding item 1403, so it builds the helpers on that
        // server.
        using var es = await StartEs(1403);
        // Make is hidden for items of orgA, yet the saved item and its history both keep the
        // value.
        Hide(orgA, FieldEntityType.Item, "Make");
        var item = NewItem(1403, orgA);
        (item["DispositionAuthorizationStatusId"], item["Make"]) = (8L, "Acme");
        Items.InsertOne(item);
        var template = new TaskTemplate { Title = "Dispo", OrganizationId = orgA, UseDispositionAuthorizationActions = true,
            TaskType = new TaskType { Name = "Disposition Authorization", OrganizationId = orgA } };
        using var context = dbFactory();
        context.TaskTemplates.Add(template);
        context.SaveChangesNoHistory();
        var helper = NewTaskHelpers(es).Tasks;
        var newTask = new NewTaskBasicInfo { Title = "Review", TaskTemplateId = template.Id, AssignedUserIds = new(), UserGroupIds = new(),
            TaskAttachments = new List<TaskAttachment> { new() { EntityId = 1403, EntityType = TaskAttachmentType.Item } } };

        var (error, users, groups) = await helper.PrecheckNewTask(newTask, context, userId, orgA, officeA, true, 0);
        await helper.SaveNewTask(newTask, context, userId, orgA, officeA, 0, users, groups, sendTaskCreationEmail: false);

        var stored = Items.Find(FilterDefinition<BsonDocument>.Empty).Single();
        Assert.Equal(("", 10L, "Acme"), (error, stored["DispositionAuthorizationStatusId"].AsInt64, stored["Make"].AsString));
        // The history collection holds one snapshot of the item, with the hidden field intact.
        Assert.Equal("Acme", History.Find(FilterDefinition<BsonDocument>.Empty).Single()["Item"]["Make"].AsString);
    }

    [Fact]
    public async Task PrecheckNewTask_TakesAnAssigneeOfAnotherOrganizationOnlyWhileItIsLinkedAndNotPrivate()
    {
        using (var db = dbFactory())
        {
            var group = new Group { OrganizationId = orgA };
            // The custom string gives the not-found message its {0} slot, which is filled with the
            // user id.
            db.AddRange(group, new CustomStringName { Name = "TASK.USER_NOT_FOUND", DefaultValue = "User {0} not found" },
                new User { Id = 1442, FirstName = "Eve", LastName = "Orr", UserName = "eve", Email = "eve@example.org", OrganizationId = orgB, OfficeId = officeB, Active = true });
            db.SaveChangesNoHistory();
            // The office permission links the orgB user to officeA, which is what lets an orgA
            // task take her as assignee.
            db.UserOfficePermissions.Add(new UserOfficePermission { UserId = 1442, OfficeId = officeA, GroupId = group.Id });
            db.SaveChangesNoHistory();
        }
        var newTask = new NewTaskBasicInfo { Title = "Check", TaskTemplateId = templateId, AssignedUserIds = new() { 1442 }, UserGroupIds = new(), TaskAttachments = new List<TaskAttachment>() };
        // A new context and new helpers on each call, so the second precheck sees the Private flag
        // saved in between.
        async Task<(string, List<User>)> Precheck()
        {
            using var context = dbFactory();
            var (error, users, _) = await NewTaskHelpers().Tasks.PrecheckNewTask(newTask, context, userId, orgA, officeA, true, 0);
            return (error, users);
        }

        var (error, users) = await Precheck();
        Assert.Equal(("", 1442L), (error, users.Single().Id));
        using (var db = dbFactory())
        {
            db.Organizations.Find(orgB).Private = true;
            db.SaveChangesNoHistory();
        }
        // Once orgB is private, the same assignee is rejected with the id put into the message.
        Assert.Equal("User 1442 not found", (await Precheck()).Item1);
    }
}
