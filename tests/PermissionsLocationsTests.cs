/*
 * Tests how access, location, translation, media and task helpers reach their results, using an
 * in-memory SQLite database and an in-memory Mongo stub. The constructor seeds one fixture for
 * every test: organization O with offices F and F2, and user U whose group G is linked only to
 * office F. It adds a two-branch location tree with lineage rows and G linked to Top, two language
 * templates with one default, and three named item statuses. Most tests then add their own rows
 * through Seed, Acl, Translation or Restrict. After that they call a helper built on the same
 * dbFactory and Mongo stub and compare exact messages or id lists.
 */
using API.Classes;
using AutoMapper;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.ChainOfCustody;
using Core.Helpers.DiscrepancyReports;
using Core.Helpers.Enums;
using Core.Helpers.FieldsSettings;
using Core.Helpers.Formatting;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Helpers;
using Core.Helpers.Locations;
using Core.Helpers.Media;
using Core.Helpers.Mongo;
using Core.Helpers.People;
using Core.Helpers.Permissions;
using Core.Helpers.Querying;
using Core.Helpers.Tasks;
using Core.Helpers.Transactions;
using Core.Helpers.Translations;
using Microsoft.EntityFrameworkCore;
using MongoDB.Bson;
using Stubs.Email;
using Stubs.Files;
using Stubs.Mongo;
using Xunit;

namespace Backend.Tests;

/// <summary>
/// Org O with offices F and F2; user U holds group G in F; Top → Shelf in F with G on Top, and
/// Other (no group) → "Shelf B"; template T is O's default.
/// </summary>
public class PermissionsLocationsTests : SqliteTests
{
    /// <summary>
    /// Shared by the data cache, the mapper and every helper; tests insert raw documents into its
    /// "items" and "people" collections.
    /// </summary>
    private readonly InMemoryMongoFactory mongo = new();
    /// <summary>
    /// Filled by the tuple assignments after the constructor's saves, which is the only place
    /// readonly fields can be set.
    /// </summary>
    private readonly long orgId, officeId, office2Id, userId, groupId, permissionGroupId, templateId, top, shelf, other, shelfB;
    private readonly LocationHelper locationHelper;
    private readonly PermissionsHelper permissionsHelper;
    private readonly TranslationsHelperBase translations;
    private readonly DataCache dataCache;
    private readonly IMapper mapper;
    private readonly LocalMediaStorageFileHelper storage = new(Path.Combine(Path.GetTempPath(), "permissions-media"));

    public PermissionsLocationsTests()
    {
        locationHelper = new LocationHelper(dbFactory);
        permissionsHelper = new PermissionsHelper(dbFactory);
        translations = new TranslationsHelperBase(dbFactory);
        // The mapper takes the data cache, so the cache must be built first.
        dataCache = ItemMongoFixture.HostDataCache(dbFactory, mongo);
        mapper = ItemMongoFixture.HostMapper(dbFactory, mongo, dataCache);
        using var db = dbFactory();
        var (org, office) = TrackerContextTests.AddOrganization(db);
        var office2 = new Office { Name = "Far office", OrganizationId = org.Id, Active = true };
        var user = TrackerContextTests.NewUser(org, office, "u");
        var groups = new[] { new Group { OrganizationId = org.Id }, new Group { OrganizationId = org.Id } };
        var templates = new[] { new LanguageTemplate(), new LanguageTemplate() };
        db.AddRange(office2, user, groups[0], groups[1], templates[0], templates[1]);
        // Ids equal the enum's numeric values, which are the ids Acl passes. Distinct avoids
        // duplicate keys where two members share a value, and Skip(1) leaves out the lowest value.
        db.ModelTypeModels.AddRange(Enum.GetValues<ModelType>().Distinct().Skip(1).Select(m => new ModelTypeModel { Id = (long)m, Name = m.ToString() }));
        db.AccessTypeModels.AddRange(Enum.GetValues<AccessType>().Skip(1).Select(a => new AccessTypeModel { Id = (long)a }));
        // This save assigns the user, group and template ids that the link rows below refer to.
        db.SaveChangesNoHistory();
        // Only the second row is the default, so templates[0] becomes templateId, the template the
        // translation tests write into.
        db.OrganizationLanguageTemplates.AddRange(
            new OrganizationLanguageTemplate { OrganizationId = org.Id, LanguageTemplateId = templates[1].Id, IsActive = true },
            new OrganizationLanguageTemplate { OrganizationId = org.Id, LanguageTemplateId = templates[0].Id, IsActive = true, IsDefault = true });
        // U gets group G in office F only; the second group reaches U only through the case-level
        // grants that Restrict adds.
        db.UserOfficePermissions.Add(new UserOfficePermission { UserId = user.Id, OfficeId = office.Id, GroupId = groups[0].Id });
        // The parent is set through the navigation, so EF fills in the parent id when it saves.
        Location Add(string name, Location parent) => new() { Name = name, OfficeId = office.Id, Active = true, Parent = parent, CanStoreHere = true };
        var locations = new List<Location> { Add("Top", null), Add("Other", null) };
        // The children are appended after the roots, so the indexes are 0 Top, 1 Other, 2 Shelf
        // and 3 Shelf B.
        locations.AddRange(new[] { Add("Shelf", locations[0]), Add("Shelf B", locations[1]) });
        db.Locations.AddRange(locations);
        db.SaveChangesNoHistory();
        (orgId, officeId, office2Id, userId, groupId, permissionGroupId, templateId) = (org.Id, office.Id, office2.Id, user.Id, groups[0].Id, groups[1].Id, templates[0].Id);
        (top, other, shelf, shelfB) = (locations[0].Id, locations[1].Id, locations[2].Id, locations[3].Id);
        // A lineage lists the ancestor ids and then the node's own id between slashes: if Top is 1
        // and Shelf is 3, Shelf gets "/1/3/".
        foreach (var (id, lineage) in new[] { (top, $"/{top}/"), (other, $"/{other}/"), (shelf, $"/{top}/{shelf}/"), (shelfB, $"/{other}/{shelfB}/") })
        {
            // The same rows go both into the table, by raw SQL with EF-bound parameters, and into
            // the LocationHierarchyView set, so code reading either one finds the lineages.
            db.Database.ExecuteSqlRaw("INSERT INTO LocationHierarchy (Id, Lineage) VALUES ({0},{1})", id, lineage);
            db.LocationHierarchyView.Add(new Hierarchy { Id = id, Lineage = lineage });
        }
        // G is linked only to Top; Shelf is reached because Top appears in Shelf's lineage.
        db.GroupLocations.Add(new GroupLocation { Group_Id = groupId, Location_Id = top });
        db.Statuses.AddRange(new ItemStatus { Name = "Disposed" }, new ItemStatus { Name = "Checked In" }, new ItemStatus { Name = "Checked Out" });
        db.SaveChangesNoHistory();
    }

    /// <summary>
    /// Each call uses its own short-lived context and saves at once, so generated ids are set on
    /// the passed objects when it returns.
    /// </summary>
    private void Seed(params object[] rows)
    {
        using var db = dbFactory();
        db.AddRange(rows);
        db.SaveChangesNoHistory();
    }

    /// <summary>
    /// Builds an organization ACL row in O that gives the group the access on the model.
    /// </summary>
    private ACLOrganizations Acl(long group, ModelType model, AccessType access) => ACLOrganizations.Build(orgId, group, (long)model, (long)access, true);

    /// <summary>
    /// A null text leaves only the key and its default value with no template value, which is how
    /// the fallback cases below are built.
    /// </summary>
    private void Translation(string key, string text, string defaultValue = null, long? template = null)
    {
        var name = new CustomStringName { Name = key, DefaultValue = defaultValue };
        Seed(name);
        if (text != null)
            Seed(new CustomStringValue { CustomStringNameId = name.Id, LanguageTemplateId = template ?? templateId, Value = text });
    }

    /// <summary>Restricts an entity and gives U the permission group on it.</summary>
    private void Restrict(long entityId, PermissionsEntityType type)
    {
        // The restricted entity carries U's grant for the permission group, so only that group's
        // ACLs apply to it.
        var entity = new CaseLevelPermissionsEntity { OrganizationId = orgId, EntityId = entityId, EntityType = type, IsEntityRestricted = true };
        Seed(entity, new UserCaseLevelPermission { CaseLevelPermissionsEntity = entity, UserId = userId, PermissionGroupId = permissionGroupId });
    }

    /// <summary>
    /// A new helper on each call, sharing the fixture's Mongo stub, mapper, cache and storage.
    /// </summary>
    private ItemTransactionHelper Transactions() => ItemTransactionTests.Host(dbFactory, mongo, mapper, dataCache, storage);

    private ItemHelper Items() => TaskHelpers.Items(dbFactory, mongo, mapper, dataCache);

    [Fact]
    public async Task HasAccessToLocation_FollowsTheGroupsOfTheLocationsLineage()
    {
        var helper = Transactions();

        // Allowed through Shelf's lineage /Top/Shelf/, since G is linked to Top.
        Assert.True(await helper.HasAccessToLocation(shelf, userId, officeId, false, false));
        // Shelf B's lineage runs through Other, which has no group.
        Assert.False(await helper.HasAccessToLocation(shelfB, userId, officeId, false, false));
        // U holds no group in F2.
        Assert.False(await helper.HasAccessToLocation(shelf, userId, office2Id, false, false));
        // With the last argument true, Shelf B passes even though no group covers it.
        Assert.True(await helper.HasAccessToLocation(shelfB, userId, officeId, false, true));
    }

    [Fact]
    public async Task TransactionPermission_RestrictedItemsNeedTheirCaseLevelGrantAndTheRestOfficeAccess()
    {
        var helper = Transactions();
        Restrict(10, PermissionsEntityType.Item);
        Task<bool> Allowed(params long[] ids) => helper.DoesUserHavePermissionForTransaction(ids, false, false, userId, officeId, orgId, ModelType.Transfers);

        // The permission group has no Transfers ACL yet, so the restricted item is refused.
        Assert.False(await Allowed(10));
        Seed(Acl(permissionGroupId, ModelType.Transfers, AccessType.Checkin));
        Assert.True(await Allowed(10));
        // Item 11 is not restricted, so it is judged by office group G, which lacks the ACL; every
        // id has to pass for a true result.
        Assert.False(await Allowed(10, 11));
        Seed(Acl(groupId, ModelType.Transfers, AccessType.Checkin));
        Assert.True(await Allowed(10, 11));

        var disposed = new List<ItemViewModel> { new() { StatusId = new ItemStatusList(dbFactory).Disposed } };
        // A disposed item needs Disposals/Undispose for the user's group; an empty string means no
        // error.
        Assert.Equal("You have no permissions to Undispose items", helper.GetCheckInErrorMessage(disposed, false, false, userId, officeId, orgId));
        Seed(Acl(groupId, ModelType.Disposals, AccessType.Undispose));
        Assert.Equal("", helper.GetCheckInErrorMessage(disposed, false, false, userId, officeId, orgId));
    }

    [Fact]
    public async Task ItemInOtherOffice_IsReachedThroughOfficeAccessOrACaseLevelGrant()
    {
        var item = new ItemViewModel { Id = 5, CurrentOfficeId = office2Id, SubmittedById = 99 };
        // Both groups may list items, so any refusal below comes from office reach and not from a
        // missing ACL.
        Seed(Acl(groupId, ModelType.Items, AccessType.List), Acl(permissionGroupId, ModelType.Items, AccessType.List));

        // The item is in F2, where U has no group, and is not restricted to U.
        Assert.False(await Items().HasUserAccessToItemInDifferentOffice(item, orgId, userId));
        Restrict(5, PermissionsEntityType.Item);
        // A case-level grant on item 5 is enough even though the item stays in F2.
        Assert.True(await Items().HasUserAccessToItemInDifferentOffice(item, orgId, userId));
        item.CurrentOfficeId = officeId;
        item.Id = 6;
        // Moved into U's own office and not restricted, item 6 is reached through office access.
        Assert.True(await Items().HasUserAccessToItemInDifferentOffice(item, orgId, userId));
    }

    [Fact]
    public async Task ItemChangeChecks_SkipFieldsTheOrganizationHides()
    {
        var fromDb = new BsonDocument { { "Description", "old" }, { "Barcodes", new BsonArray() } };
        var updated = new ItemViewModel { Description = "new" };
        var barcodes = new List<BarcodeViewModel> { new() { Value = "X1" } };
        var personField = new OrganizationField { EntityType = FieldEntityType.Person, Name = "Description" };
        // A hidden Person field with the same name does not affect the item checks, as the first
        // two asserts show.
        Seed(new OrganizationFieldsMapping { OrgId = orgId, OrganizationField = personField, RecordType = FieldRecordType.Hidden });

        Assert.True(await Items().HasTheItemDescriptionChanged(fromDb, updated, orgId));
        Assert.True(await Items().HaveExtraBarcodesChanged(fromDb, barcodes, orgId));
        // Hiding the item Description with Barcodes among its related fields also makes the
        // barcode check report no change.
        var itemField = new OrganizationField { EntityType = FieldEntityType.Item, Name = "Description", RelatedFields = "Notes, Barcodes" };
        Seed(new OrganizationFieldsMapping { OrgId = orgId, OrganizationField = itemField, RecordType = FieldRecordType.Hidden });
        Assert.False(await Items().HasTheItemDescriptionChanged(fromDb, updated, orgId));
        Assert.False(await Items().HaveExtraBarcodesChanged(fromDb, barcodes, orgId));
    }

    [Fact]
    public async Task CheckExtraBarcodes_ReportsInTheTemplateTheDefaultTextOrTheKey()
    {
        Translation("ITEMS.GENERAL.SOME_EXTRA_BARCODES_DUPLICATED", "Duplicated barcodes");
        Translation("BARCODES.EXCEEDS_50_CHARACTERS", "Too long", "Default too long");
        Translation("ITEMS.GENERAL.SOME_EXTRA_BARCODES_ALREADY_IN_USE", null, "Barcodes in use");
        // An item in office F whose stored lowercase barcodes are b1 and b2.
        mongo.GetCollection<BsonDocument>("items").InsertOne(new BsonDocument { { "_id", 1L }, { "CurrentOfficeId", officeId },
            { "Barcodes", new BsonArray { new BsonDocument("ValueLC", "b1"), new BsonDocument("ValueLC", "b2") } } });
        Task<string> Check(params string[] values) => Items().CheckExtraBarcodes(new ItemViewModel { Barcodes = values.Select(v => new BarcodeViewModel { Value = v }).ToList() }, orgId, templateId);

        // "A1" and "a1 " count as duplicates, so the comparison ignores case and the trailing
        // space.
        Assert.Equal("Duplicated barcodes", await Check("A1", "a1 "));
        var longBarcode = new string('x', 60);
        // The 60-character barcode is shown as its first 47 characters plus "...", 50 in all,
        // after the template's text; the template text wins over the default.
        Assert.Equal("Too long: " + longBarcode[..47] + "...", await Check(longBarcode));
        // Both barcodes match b1 and b2; the key has no template value, so its default text is
        // returned.
        Assert.Equal("Barcodes in use", await Check("B1", "B2"));
        // A single barcode in use is reported under a different key that has no row at all, so the
        // key itself comes back.
        Assert.Equal("ITEMS.GENERAL.EXTRA_BARCODE_ALREADY_IN_USE", await Check("B1"));
        Assert.Equal("", await Check("C1"));
    }

    [Fact]
    public async Task SearchValidation_AllowsOnlyOfficesTheUserCanSelect()
    {
        Translation("SEARCH.ERROR_NO_OFFICE_SELECTED", "Pick an office");
        var validation = new SearchModelValidation(translations, permissionsHelper);
        Task<string> Validate(params long[] offices) => validation.Validate(new SearchViewModel { StaticFields = new List<StaticField>(), OfficeIds = offices.ToList(),
            CustodyOrgIds = new(), FromOrgIds = new(), PageNumber = 1, PageSize = 10 }, userId, orgId, templateId);

        // F2 is not among U's offices; this message stays in English rather than coming from a
        // translation.
        Assert.Equal("User does not have access to selected offices", await Validate(office2Id));
        Assert.Equal("", await Validate(officeId));
        // An empty office list gets the translated message.
        Assert.Equal("Pick an office", await Validate());
        using (var db = dbFactory())
        {
            // Once U is an org admin of O, both offices are accepted.
            db.Users.Include(u => u.OrgAdmins).Single(u => u.Id == userId).OrgAdmins.Add(new OrgAdmin { OrganizationId = orgId });
            db.SaveChangesNoHistory();
        }
        Assert.Equal("", await Validate(officeId, office2Id));
    }

    [Fact]
    public async Task LocationTypeahead_ListsOnlyLocationsUnderTheUsersGroups()
    {
        // One helper per search: it keeps the last search's query, on a disposed context.
        Task<FoundLocations> Search(bool isOrgAdmin, string search = "Shelf") => new LocationTypeAheadHelper(dbFactory, mongo, locationHelper, mapper)
            .GetOfficeLocations(search, officeId, false, true, userId, false, isOrgAdmin, orgId);

        var found = (await Search(false)).Locations.ToList();

        // For a non-admin, Shelf B is left out because no group of U covers its lineage.
        Assert.Equal(new[] { shelf }, found.Select(l => l.Id));
        // The path joins the names of the ancestors and the location with "/".
        Assert.Equal("Top/Shelf", found[0].Path);
        found = (await Search(true)).Locations.ToList();
        // An org admin sees both matches; the ids are sorted because the helper's order is not
        // asserted.
        Assert.Equal(new[] { shelf, shelfB }, found.Select(l => l.Id).Order());
        Assert.Empty((await Search(true, "Nowhere")).Locations);
    }

    [Fact]
    public async Task DiscrepancyReport_ShowsFullLocationPathsOfTheOrganization()
    {
        long foreignLocation;
        using (var db = dbFactory())
        {
            var (_, foreignOffice) = TrackerContextTests.AddOrganization(db, "Foreign");
            // A location in another organization's office, used to show that only O's locations
            // get names.
            var location = new Location { Name = "Elsewhere", OfficeId = foreignOffice.Id };
            db.Locations.Add(location);
            db.SaveChangesNoHistory();
            foreignLocation = location.Id;
        }
        var reports = new DiscReportMethods(dbFactory, mapper, mongo, locationHelper);
        var errors = new List<DrErrorViewModel> { new() { ScannedLocationId = shelf, SystemLocationId = top }, new() { ScannedLocationId = foreignLocation } };

        await reports.AddFullLocationPaths(errors, orgId);

        // The foreign location gives an empty name, while the unset system location stays null.
        Assert.Equal(new[] { ("Top/Shelf", "Top"), ("", null) }, errors.Select(e => (e.ScannedLocationName, e.SystemLocationName)));
        var scanned = await reports.GetFullPathsAllScannedLocations(new DrSummaryViewModel { AllLocationIds = new() { shelf, other }, OrganizationId = orgId });
        // The paths come back in the order of AllLocationIds.
        Assert.Equal(new[] { "Top/Shelf", "Other" }, scanned);
    }

    [Fact]
    public void ChainOfCustody_VerificationTextShowsTheRequestedDate()
    {
        var generator = new ItemChainOfCustodyGenerator(dbFactory, new UserFormattingHelper(), new PersonFormattingHelper(), new MongoPersonHandler(mongo, new OrganizationFieldsSettingsHelper(dbFactory)), translations, new DateTimeHelper(), new DateFormattingHelper());

        // The requested time is given in UTC and shown for the "UTC" zone with offset 0.
        var text = generator.GetVerificationDetails("Jane", "Pending", new DateTimeOffset(2024, 1, 2, 15, 4, 5, TimeSpan.Zero), null, "UTC", 0);

        // The lines are joined with "\n" and the time is written on a 12-hour clock, 15:04:05
        // becoming 3:04:05 PM.
        Assert.Equal("Jane\nVerification: Pending\nRequested Date: Jan 2, 2024, 3:04:05 PM", text);
    }

    [Fact]
    public void MediaNames_AreTranslatedWithTheGivenOrTheOrganizationsTemplate()
    {
        Translation("MEDIA.FILE_LOCATION.SAFE_CLOUD", "Cloud");
        Translation("GENERAL.ITEM", "Item (T)");
        var helper = new MediaHelper(dbFactory, translations, mongo, storage, permissionsHelper);
        var medium = new Medium { Id = 1, OrganizationId = orgId };

        // The template is passed in explicitly here.
        helper.SetMediaLocation(medium, templateId);

        Assert.Equal("Cloud", medium.FileLocation);
        // No template is passed, so the text comes from O's default template, which is where "Item
        // (T)" was written.
        Assert.Equal("Item (T)", helper.GetMediaTypeName(MediaUploadType.Item, orgId));
    }

    [Fact]
    public async Task TaskPeople_AreReadFromTheTasksOrganizationOnly()
    {
        var type = new TaskType { Name = "General", OrganizationId = orgId };
        var task = new Tsk { TaskType = type, OrganizationId = orgId, OfficeId = officeId, Title = "T" };
        Seed(type, task, new TaskAttachment { Task = task, EntityId = 7, EntityType = TaskAttachmentType.Person },
            new TaskAttachment { Task = task, EntityId = 8, EntityType = TaskAttachmentType.Person });
        // Person 7 belongs to O and person 8 to another organization id.
        mongo.GetCollection<BsonDocument>("people").InsertMany(new[] { new BsonDocument { { "_id", 7L }, { "OrganizationId", orgId } },
            new BsonDocument { { "_id", 8L }, { "OrganizationId", orgId + 1 } } });
        var attachments = TaskHelpers.Build(dbFactory, mongo, mapper, dataCache, new OutboxEmailService()).Attachments;

        var people = await attachments.GetTaskPeople(task.Id, orgId);

        // Person 8 is attached to the task but is dropped because its document has a different
        // OrganizationId.
        Assert.Equal(7, Assert.Single(people).Id);
    }
}
