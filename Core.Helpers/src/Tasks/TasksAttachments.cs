/*
 * Maintains the links between tasks and the cases, items and people attached to them, and reports
 * on those links. SetTaskAttachments writes the new attachment set through the Entity Framework
 * context and can push review-date or disposition-status changes to the linked Mongo documents and
 * search indexes. It then adjusts the task's case-level restriction and hands the attach/detach
 * differences to PostNoteAttachDetachEntities, which turns them into a localized system note. The
 * read methods take attachment ids from the relational store and resolve them against the Mongo
 * "cases" and "items" collections, always scoped to the organization, or through the person
 * helper. The disposition-authorization methods route a task to the user's supervisors and record
 * action changes as notes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Core.Db;
using Core.Db.ElasticSearch;
using Core.Db.Models.Enums;
using Core.Helpers.Automapper;
using Core.Helpers.Helpers;
using Core.Helpers.Mongo;
using Core.Helpers.People;
using Core.Helpers.Permissions;
using Core.Helpers.Translations;
using Microsoft.EntityFrameworkCore;
using MongoDB.Bson;
using MongoDB.Driver;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.GeneralViewModels;

namespace Core.Helpers.Tasks
{
    public class TasksAttachments : ITasksAttachments
    {
        /// <summary>
        /// Factory rather than a shared context: each public method opens its own context in a
        /// using block and disposes it before returning.
        /// </summary>
        private readonly Func<TrackerContext> _dbFactory;
        private readonly IMapper _mapper;
        private readonly ICaseLevelPermissionsHelper _caseLevelPermissionsHelper;
        private readonly ITasksPermissions _tasksPermissions;
        private readonly IFormatNoteTask _formatNoteTask;
        private readonly ITranslationsHelperBase _translationsHelperBase;
        private readonly IItemHelper _itemHelper;
        private readonly IDataCache _dataCache;
        /// <summary>
        /// The three Mongo collections are resolved once in the constructor by the fixed names
        /// "cases", "items" and "caseHistory" and reused by every query.
        /// </summary>
        private readonly IMongoCollection<BsonDocument> _mongoCases;
        private readonly IMongoCollection<BsonDocument> _mongoItems;
        private readonly IMongoCollection<BsonDocument> _mongoHistory;
        private readonly IPersonHelper _personHelper;
        /// <summary>
        /// Cut-off length for item descriptions in note text; longer descriptions are truncated and
        /// get "..." appended.
        /// </summary>
        private const int maxItemDescriptionLength = 95;
        private readonly IMongoCaseHandler mongoCaseHandler;
        private readonly IMongoItemHandler mongoItemHandler;
        private readonly IEsUpdateHelper<CaseViewModelES> esUpdateHelper;
        private readonly IEsUpdateHelper<ItemViewModelES> esItemUpdateHelper;
        private readonly ITasksHelper tasksHelper;
        private readonly INoteTaskHelper _noteTaskHelper;

        public TasksAttachments(Func<TrackerContext> dbFactory, IMapper mapper,
            IMongoFactory mongoFactory, ICaseLevelPermissionsHelper caseLevelPermissionsHelper, ITasksPermissions tasksPermissions,
            IFormatNoteTask formatNoteTask, ITranslationsHelperBase translationsHelperBase, IItemHelper itemHelper,
            IDataCache dataCache, IMongoCaseHandler mongoCaseHandler, IEsUpdateHelper<CaseViewModelES> esUpdateHelper,
            IPersonHelper personHelper, IMongoItemHandler mongoItemHandler, IEsUpdateHelper<ItemViewModelES> esItemUpdateHelper, ITasksHelper tasksHelper, INoteTaskHelper noteTaskHelper)
        {
            _dbFactory = dbFactory;
            _mapper = mapper;
            _caseLevelPermissionsHelper = caseLevelPermissionsHelper;
            _tasksPermissions = tasksPermissions;
            _formatNoteTask = formatNoteTask;
            _translationsHelperBase = translationsHelperBase;
            _itemHelper = itemHelper;
            _dataCache = dataCache;
            _personHelper = personHelper;
            _mongoCases = mongoFactory.GetCollection<BsonDocument>("cases");
            _mongoItems = mongoFactory.GetCollection<BsonDocument>("items");
            _mongoHistory = mongoFactory.GetCollection<BsonDocument>("caseHistory");
            this.mongoCaseHandler = mongoCaseHandler;
            this.esUpdateHelper = esUpdateHelper;
            this.esItemUpdateHelper = esItemUpdateHelper;
            this.mongoItemHandler = mongoItemHandler;
            this.tasksHelper = tasksHelper;
            _noteTaskHelper = noteTaskHelper;
        }

        /// <param name="mode">If the mode is replace, operatedEntities should have all the entities related to the task</param>
        public async Task<string> SetTaskAttachments(long taskId, AttachmentsMode mode, ICollection<TaskAttachment> taskAttachments,
            bool isTaskAlreadyRestricted, bool isTaskToBeRestricted, long userId, long organizationId, long officeId, long languageTemplateId,
            bool isAutoDispositionOn = false, DateTime? reviewDate = null, string reviewDateNotes = "", DateTime? oldReviewDate = null, string oldReviewNotes = "")
        {
            using (var db = _dbFactory())
            {
                // The template is loaded because the item branch below needs its TaskTypeId. The
                // current attachments are loaded so they can be compared with the incoming set.
                var taskFromDb = db.Tsks.Include(ta => ta.TaskTemplate).Where(t => t.Id == taskId)
                    .Include(ta => ta.TaskAttachments).FirstOrDefault();

                // An unknown id returns this message instead of throwing, before anything is
                // changed, so callers get a string result either way.
                if (taskFromDb == null)
                {
                    return "Task not found";
                }

                var comparer = new TaskAttachmentComparer();

                // Both differences are computed before the Replace reset below. Once that reset
                // runs, the task's collection no longer reflects what was stored, so computing
                // them afterwards would give the wrong attach/detach counts. Append mode detaches
                // nothing.
                var attachedEntities = taskAttachments.Except(taskFromDb.TaskAttachments, comparer).ToList();
                var detachedEntities = mode == AttachmentsMode.Overwrite ? taskFromDb.TaskAttachments.Except(taskAttachments, comparer).ToList() : new List<TaskAttachment>();

                // This keeps a copy of the stored collection before Replace swaps it out. The
                // note step uses it to split the attached and detached entities into entities
                // that were stored and entities that are new.
                var taskAttachmentsFromDb = taskFromDb.TaskAttachments.ToList();

                if (mode == AttachmentsMode.Overwrite)
                {
                    // Overwrite starts from an empty collection, so the stored links left out of
                    // the input are removed when the context saves.
                    taskFromDb.TaskAttachments = new List<TaskAttachment>();
                }

                foreach (var taskAttachment in taskAttachments)
                {
                    // In AppendOnly mode, an entity already linked by EntityId and EntityType is
                    // skipped. Entries added earlier in this loop count too, so a pair repeated in
                    // the input is added once. Overwrite mode has no such check.
                    if (mode == AttachmentsMode.AppendOnly && taskFromDb.TaskAttachments.Any(a =>
                        a.EntityId == taskAttachment.EntityId && a.EntityType == taskAttachment.EntityType))
                    {
                        continue;
                    }

                    // Review data is pushed to a case only when auto-disposition is on, a review
                    // date is given, and either the date or its notes differ from the old values.
                    // Resubmitting unchanged review data therefore writes nothing to Mongo.
                    if ((taskAttachment.EntityType == TaskAttachmentType.Case && reviewDate.HasValue)
                        && isAutoDispositionOn
                        && (reviewDate != oldReviewDate || reviewDateNotes != oldReviewNotes))
                    {
                        var mongoCase = await mongoCaseHandler.GetCaseBsonById(taskAttachment.EntityId, organizationId);
                        if (mongoCase != null)
                        {
                            mongoCase["ReviewDate"] = reviewDate;
                            mongoCase["ReviewDateNotes"] = reviewDateNotes;

                            // The search index is updated first, then the Mongo document is
                            // replaced, then a history entry is written from the same modified
                            // document.
                            await esUpdateHelper.UpdateDocAsync(mongoCase, false, 0);
                            await mongoCaseHandler.ReplaceCase(mongoCase, organizationId);
                            await mongoCaseHandler.AddCaseHistory(mongoCase, userId, "", _mongoHistory);
                        }
                    }

                    // Items are touched only for task types where the tasks helper reports that
                    // the disposition-authorization action applies. An item still pending approval
                    // is moved to not-approved-for-disposition when it is attached.
                    if (taskAttachment.EntityType == TaskAttachmentType.Item && await tasksHelper.UseDispoAuthAction(taskFromDb.TaskTemplate.TaskTypeId, organizationId))
                    {
                        var item = await mongoItemHandler.GetItemBson(taskAttachment.EntityId, organizationId, OrgFilterType.EqCreatingOrgId, false);
                        if (item != null && item.TryGetValue("DispositionAuthorizationStatusId", out var statusId) && statusId == DispoAuthStatus.PendingApproval)
                        {
                            item["DispositionAuthorizationStatusId"] = (long)DispoAuthStatus.NotApprovedForDisposition;

                            await esItemUpdateHelper.UpdateDocAsync(item, false, 0);
                            await mongoItemHandler.ReplaceItem(item, organizationId);
                            await mongoItemHandler.AddItemHistory(item, userId, HistoryType.Update, organizationId);
                            // The cached item view model is dropped after the writes, so later
                            // reads pick up the new status.
                            await _dataCache.InvalidateItemViewModel(taskAttachment.EntityId);
                        }
                    }

                    taskFromDb.TaskAttachments.Add(taskAttachment);
                }

                // Attachments are saved before permissions are changed, so the permission helper
                // works against stored links.
                await db.SaveChangesAsync();

                // Loads the organization's permission base, which the remove and set calls below
                // work against.
                _caseLevelPermissionsHelper.PopulateBase(organizationId);

                if (isTaskAlreadyRestricted && !isTaskToBeRestricted)
                {
                    // When the restriction is lifted, the CLPs on the task and on the notes tied
                    // to it are removed together.
                    var relatedEntities = _caseLevelPermissionsHelper.GetNotesRelatedToTask(taskId);
                    _caseLevelPermissionsHelper.RemoveEntityCLPs(new CLPEntityIdAndType(taskId, PermissionsEntityType.Task), relatedEntities);
                    db.SaveChangesNoHistory();
                }
                else if (isTaskToBeRestricted && taskAttachments.Count > 0)
                {
                    // The restriction parent is taken from the first attachment only, so with no
                    // attachments the task keeps its restriction as it is. The permission is set
                    // only when that first entity is a case or an item, so a task whose first
                    // attachment is a person gets no restriction.
                    var parentEntityType = _tasksPermissions.TranslateTaskAttachmentTypeToPermissionsEntityType(taskAttachments.First().EntityType);

                    if (parentEntityType == PermissionsEntityType.Case || parentEntityType == PermissionsEntityType.Item)
                    {
                        _caseLevelPermissionsHelper.SetEntityCLP(new CLPEntityIdAndType(taskId, PermissionsEntityType.Task),
                        new CLPEntityIdAndType(taskAttachments.First().EntityId, parentEntityType));

                        db.SaveChangesNoHistory();
                    }
                }

                // The combined attached and detached list is passed with the pre-change snapshot
                // so the note step can tell which entries were already stored.
                return await PostNoteAttachDetachEntities(taskId, attachedEntities.Concat(detachedEntities).ToList(), taskAttachmentsFromDb, attachedEntities, detachedEntities, userId, organizationId, officeId, languageTemplateId);
            }
        }

        /// <summary>
        /// Builds at most two notes, one for attached and one for detached entities, joins them
        /// with "&lt;br&gt;", posts the result to the task as a system note and returns the same
        /// text. When both lists are empty, no notes are built, and an empty string is posted and
        /// returned.
        /// </summary>
        private async Task<string> PostNoteAttachDetachEntities(long taskId, ICollection<TaskAttachment> taskAttachments,
            ICollection<TaskAttachment> dbTaskAttachments,
            ICollection<TaskAttachment> attachedEntities, ICollection<TaskAttachment> detachedEntities,
            long userId, long organizationId, long officeId, long languageTemplateId)
        {
            // One timestamp is taken up front, so the posted note carries the time the operation
            // began rather than the time the queries finished.
            var now = DateTimeOffset.UtcNow;

            // The grouping key is true for entities already stored on the task (the detached ones)
            // and false for new ones (the attached ones). A group missing from the input is simply
            // absent, so its note is skipped.
            var operatedEntitiesVariants = taskAttachments.GroupBy(t => dbTaskAttachments.Contains(t))
                .ToDictionary(t => t.Key, t => t.ToList() as ICollection<TaskAttachment>);

            var comparer = new TaskAttachmentComparer();

            var notes = new List<NoteTask>();

            using (var db = _dbFactory())
            {
                foreach (var operatedEntitiesVariant in operatedEntitiesVariants)
                {
                    // The per-type counts only choose between the singular and plural label, for
                    // example CASE for 1 and CASES for 2. A count of zero leaves that type's
                    // message empty, so it is dropped from the note.
                    var casesCount = operatedEntitiesVariant.Value
                        .Count(t => t.EntityType == TaskAttachmentType.Case &&
                                    operatedEntitiesVariant.Value
                                        .Where(a => comparer.Equals(t, a)).Any());

                    var itemCount = operatedEntitiesVariant.Value
                        .Count(t => t.EntityType == TaskAttachmentType.Item &&
                                    operatedEntitiesVariant.Value
                                        .Where(a => comparer.Equals(t, a)).Any());

                    var peopleCount = operatedEntitiesVariant.Value
                        .Count(t => t.EntityType == TaskAttachmentType.Person &&
                                    operatedEntitiesVariant.Value
                                        .Where(a => comparer.Equals(t, a)).Any());

                    var casesIds = operatedEntitiesVariant.Value
                        .Where(t => t.EntityType == TaskAttachmentType.Case).Select(x => x.EntityId).ToList();

                    // Cases are looked up by id within the organization. Ids not found there are
                    // left out of the name list, although the count above still includes them.
                    var casesFilter = Builders<BsonDocument>.Filter.In("_id", casesIds) &
                                      Builders<BsonDocument>.Filter.Eq("OrganizationId", organizationId);

                    var cases = await _mongoCases.Find(casesFilter)
                        .ToListAsync();

                    var casesList =
                        await _mapper.From(cases.ToList()).ProjectToListAsync<CaseListViewModel>();

                    var itemsIds = operatedEntitiesVariant.Value
                        .Where(t => t.EntityType == TaskAttachmentType.Item).Select(x => x.EntityId).ToList();

                    // Items are scoped by CreatingOrgId rather than OrganizationId, the same field
                    // the other item queries here use.
                    var itemFilter = Builders<BsonDocument>.Filter.In("_id", itemsIds) &
                                     Builders<BsonDocument>.Filter.Eq("CreatingOrgId", organizationId);

                    var items = await _mongoItems.Find(itemFilter)
                        .ToListAsync();

                    var itemsList =
                        await _mapper.From(items.ToList()).ProjectToListAsync<ItemViewModel>();

                    var peopleIds = operatedEntitiesVariant.Value
                        .Where(t => t.EntityType == TaskAttachmentType.Person).Select(x => x.EntityId).ToList();

                    var people = await _personHelper.GetPeopleViewModelList(organizationId, peopleIds.ToArray());
                    var peopleList = await _mapper.From(people).ProjectToListAsync<PersonViewModel>();

                    var casesInfoString = string.Join(", ", casesList.Select(x => x.Text));
                    var itemsInfoString = string.Join(", ", itemsList.Select(ToItemInfoString));
                    // People are shown as "Name (email)", with "N/A" when the email is null or
                    // empty.
                    var peopleInfoString = string.Join(", ", peopleList.Select(x => x.Name + " (" + (string.IsNullOrEmpty(x.Email) ? "N/A" : x.Email) + ")"));

                    var caseMessage = String.Empty;

                    if (casesCount > 0)
                    {
                        caseMessage = $"{(casesCount == 1 ? _translationsHelperBase.GetLocalizedString(languageTemplateId, Constants.CASE) : _translationsHelperBase.GetLocalizedString(languageTemplateId, Constants.CASES))} {casesInfoString}";
                    }

                    var itemMessage = String.Empty;

                    if (itemCount > 0)
                    {
                        itemMessage = $"{(itemCount == 1 ? _translationsHelperBase.GetLocalizedString(languageTemplateId, Constants.ITEM) : _translationsHelperBase.GetLocalizedString(languageTemplateId, Constants.ITEMS))} {itemsInfoString}";
                    }

                    var peopleMessage = String.Empty;

                    if (peopleCount > 0)
                    {
                        peopleMessage = $"{(peopleCount == 1 ? _translationsHelperBase.GetLocalizedString(languageTemplateId, Constants.PERSON) : _translationsHelperBase.GetLocalizedString(languageTemplateId, Constants.PEOPLE))} {peopleInfoString}";
                    }

                    var entities = new List<string>();

                    if (!String.IsNullOrWhiteSpace(caseMessage))
                    {
                        entities.Add(caseMessage);
                    }

                    if (!String.IsNullOrWhiteSpace(itemMessage))
                    {
                        entities.Add(itemMessage);
                    }

                    if (!String.IsNullOrWhiteSpace(peopleMessage))
                    {
                        entities.Add(peopleMessage);
                    }

                    // The per-type messages are joined with a bare comma, while the names inside
                    // each message are joined with ", ". An example is "CASE A-1,ITEMS d1, d2".
                    var entitiesText = string.Join(",", entities);

                    // The true group (entities already stored) produces the "detached" note, and
                    // the false group (new entities) produces the "attached" note. The number
                    // shown is the overall detached or attached total, which is this group's size.
                    if (operatedEntitiesVariant.Key)
                    {
                        // The count comes from the full detached list passed in rather than from
                        // this group, so a group is skipped when its total is zero.
                        if (detachedEntities.Count > 0)
                        {
                            notes.Add(new()
                            {
                                Text =
                                $"{detachedEntities.Count} {_translationsHelperBase.GetLocalizedString(languageTemplateId, Constants.ENTITIES)} {_translationsHelperBase.GetLocalizedString(languageTemplateId, Constants.DETACHED)}",
                                Detail = $"{_translationsHelperBase.GetLocalizedString(languageTemplateId, Constants.DETACH)} {entitiesText} {_translationsHelperBase.GetLocalizedString(languageTemplateId, Constants.TASK)}"
                            });
                        }
                    }
                    else
                    {
                        if (attachedEntities.Count > 0)
                        {
                            notes.Add(new()
                            {
                                Text =
                                $"{attachedEntities.Count} {_translationsHelperBase.GetLocalizedString(languageTemplateId, Constants.ENTITIES)} {_translationsHelperBase.GetLocalizedString(languageTemplateId, Constants.ATTACHED)}",
                                Detail = $"{_translationsHelperBase.GetLocalizedString(languageTemplateId, Constants.ATTACH)} {entitiesText} {_translationsHelperBase.GetLocalizedString(languageTemplateId, Constants.TASK)}"
                            });
                        }
                    }
                }

                // Each NoteTask is joined through its string form, its Text and Detail.
                var noteText = String.Join("<br>", notes);

                await _noteTaskHelper.PostNoteTask(userId, organizationId, new[] { taskId }, noteText,
                       now, officeId, TskSource.System);

                return noteText;
            }
        }

        /// <summary>
        /// Formats an item as "description  - orgNumber N (category)", with two spaces before the
        /// dash. A 120-character description is cut to its first 95 characters plus "...", 98
        /// characters in all. A null or empty description leaves only the "  - orgNumber" part.
        /// </summary>
        public string ToItemInfoString(ItemViewModel item)
        {
            var itemDescription = string.Empty;

            if (!string.IsNullOrEmpty(item.Description))
            {
                itemDescription = item.Description.Length > maxItemDescriptionLength ?
                    item.Description.Substring(0, maxItemDescriptionLength) + "..." :
                    item.Description;
            }

            var infoString = $"{itemDescription}  - orgNumber {item.SequentialOrgId} ({item.Category})";

            return infoString;
        }


        /// <summary>
        /// Returns display rows for every attachment of the task: first cases, then items, then
        /// people, each group in the order the store returns it. Entities missing from the
        /// organization's data produce no row.
        /// </summary>
        public async Task<List<TaskAttachmentResult>> GetTaskAttachments(long id, long organizationId, long userId, bool restrictCasesToOwner, bool restrictItemsToOwner)
        {
            var result = new List<TaskAttachmentResult>();

            using (var db = _dbFactory.Invoke())
            {
                var taskAttachments = await db.TaskAttachments.Include(t => t.TaskAction).Where(t => t.TaskId == id).ToListAsync();

                if (taskAttachments.Any(t => t.EntityType == TaskAttachmentType.Case))
                {
                    var taskCaseIds = taskAttachments.Where(t => t.EntityType == TaskAttachmentType.Case).Select(t => t.EntityId).ToList();

                    var cases = await _mongoCases.Find(Builders<BsonDocument>.Filter.Eq("OrganizationId", organizationId) &
                        Builders<BsonDocument>.Filter.In("_id", taskCaseIds)).As<CaseViewModel>().ToListAsync();

                    var caseList = cases.Select(caseItem => new TaskAttachmentResult
                    {
                        Id = caseItem.Id,
                        Text = restrictCasesToOwner && caseItem.CreatorId != userId ? string.Empty : caseItem.CaseNumber,
                        Type = TaskAttachmentType.Case,
                        ReviewDate = caseItem.ReviewDate,
                        ReviewDateNotes = caseItem.ReviewDateNotes
                    }).ToList();

                    result.AddRange(caseList);
                }

                if (taskAttachments.Any(t => t.EntityType == TaskAttachmentType.Item))
                {
                    var taskItemIds = taskAttachments.Where(t => t.EntityType == TaskAttachmentType.Item).Select(t => t.EntityId).ToList();

                    var itemFilter = Builders<BsonDocument>.Filter.Eq("CreatingOrgId", organizationId) &
                                     Builders<BsonDocument>.Filter.In("_id", taskItemIds);

                    var items = await _mongoItems.Find(itemFilter)
                        .Project<ItemViewModel>(Constants.MongoProjectDefinitions.HIDESERIALIZATIONINFOANDDRUG)
                        .ToListAsync();
                    var itemList = items.Select(item => new TaskAttachmentResult
                    {
                        Id = item.Id,
                        Text = restrictItemsToOwner && item.SubmittedById != userId ? string.Empty : $"{item.Description}  - orgNumber {item.SequentialOrgId} ({item.Category})",
                        Type = TaskAttachmentType.Item,
                        ErrorCorrectionActionId = taskAttachments.FirstOrDefault(x => x.EntityId == item.Id && x.EntityType == TaskAttachmentType.Item)?.TaskActionId,
                        ErrorCorrectionAction = taskAttachments.FirstOrDefault(x => x.EntityId == item.Id && x.EntityType == TaskAttachmentType.Item)?.TaskAction?.Name
                    }).ToList();

                    result.AddRange(itemList);
                }

                if (taskAttachments.Any(t => t.EntityType == TaskAttachmentType.Person))
                {
                    var taskPeopleIds = taskAttachments.Where(t => t.EntityType == TaskAttachmentType.Person).Select(t => t.EntityId).ToArray();

                    var peopleViewModels = await _personHelper.GetPeopleViewModelList(organizationId, taskPeopleIds);
                    var people = await _mapper.From(peopleViewModels).ProjectToListAsync<PersonViewModel>();

                    var peopleList = people.Select(item => new TaskAttachmentResult
                    {
                        Id = item.Id,
                        Text = item.Name + " (" + (string.IsNullOrEmpty(item.Email) ? "N/A" : item.Email) + ")",
                        Type = TaskAttachmentType.Person
                    }).ToList();

                    result.AddRange(peopleList);
                }

                return result;
            }
        }

        /// <summary>
        /// Returns the organization's cases linked to the task, or an empty list when none are
        /// linked. The Mongo documents are read straight into the list view model.
        /// </summary>
        public async Task<List<CaseViewModelList>> GetTaskCases(long id, long organizationId, long userId, bool restrictCasesToOwner)
        {
            var result = new List<CaseViewModelList>();
            using (var db = _dbFactory.Invoke())
            {
                var taskAttachmentsCasesIds = await db.TaskAttachments
                .Where(t => t.TaskId == id)
                .Where(t => t.EntityType == TaskAttachmentType.Case)
                .Select(t => t.EntityId)
                .ToListAsync();

                if (taskAttachmentsCasesIds.Count > 0)
                {
                    var casesFilter = Builders<BsonDocument>.Filter.In("_id", taskAttachmentsCasesIds) &
                        Builders<BsonDocument>.Filter.Eq("OrganizationId", organizationId);

                    var cases = await _mongoCases.Find(casesFilter).As<CaseViewModelList>().ToListAsync();
                    result = cases;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the task's items in the organization, projected through the shared projection
        /// that leaves out serialization and drug fields. Returns an empty list when no items are
        /// linked.
        /// </summary>
        public async Task<List<ItemViewModelList>> GetTaskItems(long id, long organizationId, long userId, bool restrictItemsToOwner)
        {
            var result = new List<ItemViewModelList>();
            using (var db = _dbFactory.Invoke())
            {
                var taskAttachmentsItemsIds = await db.TaskAttachments
                .Where(t => t.TaskId == id)
                .Where(t => t.EntityType == TaskAttachmentType.Item)
                .Select(t => t.EntityId)
                .ToListAsync();

                if (taskAttachmentsItemsIds.Count > 0)
                {
                    var itemFilter = Builders<BsonDocument>.Filter.In("_id", taskAttachmentsItemsIds) &
                        Builders<BsonDocument>.Filter.Eq("CreatingOrgId", organizationId);

                    var items = await _mongoItems.Find(itemFilter)
                        .Project<ItemViewModelList>(Constants.MongoProjectDefinitions.HIDESERIALIZATIONINFOANDDRUG)
                        .ToListAsync();
                    result = items;
                }
            }
            return result;
        }

        /// <summary>
        /// The query also requires the task to belong to the organization, so a task from another
        /// organization yields an empty list.
        /// </summary>
        public async Task<List<PersonViewModelList>> GetTaskPeople(long id, long organizationId)
        {
            var result = new List<PersonViewModelList>();

            using (var db = _dbFactory.Invoke())
            {
                var attachedPeopleIds = await db.TaskAttachments
                    .Include(t => t.Task)
                    .Where(t => t.TaskId == id && t.Task.OrganizationId == organizationId)
                    .Where(t => t.EntityType == TaskAttachmentType.Person)
                    .Select(t => t.EntityId)
                    .ToListAsync();

                if (attachedPeopleIds.Count > 0)
                {
                    result = await _personHelper.GetPeopleViewModelList(organizationId, attachedPeopleIds.ToArray());
                }
            }
            return result;
        }

        /// <summary>
        /// For each of the tasks, the owners of its attached cases (their creators) and items (their
        /// submitters) in the organization; a task without such attachments gets empty lists.
        /// </summary>
        public List<TaskAttachmentsOwners> GetTaskAttachmentsOwners(ICollection<long> taskIds, long organizationId)
        {
            using (var db = _dbFactory.Invoke())
            {
                // A single query loads the attachments for all the tasks, and owner ids come from
                // one Mongo query per entity type. The Mongo query is skipped when no ids of that
                // type exist.
                var taskAttachments = db.TaskAttachments.Where(t => taskIds.Contains(t.TaskId)).ToList();

                var caseIds = taskAttachments.Where(t => t.EntityType == TaskAttachmentType.Case).Select(t => t.EntityId).Distinct().ToList();
                // Only CreatorId is projected, and the dictionary maps case id to creator. Cases
                // outside the organization are absent and are ignored below through ContainsKey.
                var caseOwners = caseIds.Count == 0 ? new Dictionary<long, long>() : _mongoCases
                    .Find(Builders<BsonDocument>.Filter.Eq("OrganizationId", organizationId) & Builders<BsonDocument>.Filter.In("_id", caseIds))
                    .Project(Builders<BsonDocument>.Projection.Include("CreatorId"))
                    .ToList()
                    .ToDictionary(c => c["_id"].AsInt64, c => c["CreatorId"].AsInt64);

                var itemIds = taskAttachments.Where(t => t.EntityType == TaskAttachmentType.Item).Select(t => t.EntityId).Distinct().ToList();
                var itemOwners = itemIds.Count == 0 ? new Dictionary<long, long>() : _mongoItems
                    .Find(Builders<BsonDocument>.Filter.Eq("CreatingOrgId", organizationId) & Builders<BsonDocument>.Filter.In("_id", itemIds))
                    .Project(Builders<BsonDocument>.Projection.Include("SubmittedById"))
                    .ToList()
                    .ToDictionary(i => i["_id"].AsInt64, i => i["SubmittedById"].AsInt64);

                // One result per entry in taskIds, in input order. Owner ids are distinct per
                // task: two cases both created by user 5 give CaseOwnerIds [5].
                return taskIds.Select(taskId =>
                {
                    var attachments = taskAttachments.Where(t => t.TaskId == taskId).ToList();
                    return new TaskAttachmentsOwners
                    {
                        TaskId = taskId,
                        CaseOwnerIds = attachments.Where(t => t.EntityType == TaskAttachmentType.Case && caseOwners.ContainsKey(t.EntityId)).Select(t => caseOwners[t.EntityId]).Distinct().ToList(),
                        ItemOwnerIds = attachments.Where(t => t.EntityType == TaskAttachmentType.Item && itemOwners.ContainsKey(t.EntityId)).Select(t => itemOwners[t.EntityId]).Distinct().ToList()
                    };
                }).ToList();
            }
        }

        /// <summary>
        /// Reports whether any attached case the user did not create, or item the user did not
        /// submit, is hidden by the restrict flags. When both flags are false it returns false
        /// without touching either store.
        /// </summary>
        public async Task<bool> AnyRestrictedAttachments(long id, long organizationId, long userId, bool restrictCasesToOwner, bool restrictItemsToOwner)
        {
            var result = false;

            if (restrictCasesToOwner || restrictItemsToOwner)
            {
                using (var db = _dbFactory.Invoke())
                {
                    var taskAttachments = await db.TaskAttachments
                        .Where(t => t.TaskId == id)
                        .ToListAsync();

                    var caseIds = taskAttachments
                        .Where(t => t.EntityType == TaskAttachmentType.Case)
                        .Select(x => x.EntityId)
                        .ToList();

                    if (restrictCasesToOwner && caseIds.Any())
                    {
                        var casesFilter =
                            Builders<BsonDocument>.Filter.In("_id", caseIds) &
                            Builders<BsonDocument>.Filter.Eq("OrganizationId", organizationId) &
                            Builders<BsonDocument>.Filter.AnyNe("CreatorId", userId);

                        // Cases are checked before items, and the method returns true on the first
                        // non-owned match, so the item query may never run.
                        var casesNotOwnedCount = await _mongoCases.Find(casesFilter)
                        .CountDocumentsAsync();

                        if (casesNotOwnedCount > 0)
                        {
                            return true;
                        }
                    }

                    var itemIds = taskAttachments
                        .Where(t => t.EntityType == TaskAttachmentType.Item)
                        .Select(x => x.EntityId)
                        .ToList();

                    if (restrictItemsToOwner && itemIds.Any())
                    {
                        var itemsFilter =
                            Builders<BsonDocument>.Filter.In("_id", itemIds) &
                            Builders<BsonDocument>.Filter.Eq("CreatingOrgId", organizationId) &
                            Builders<BsonDocument>.Filter.AnyNe("SubmittedById", userId);

                        var itemsNotOwnedCount = await _mongoItems.Find(itemsFilter)
                            .CountDocumentsAsync();

                        if (itemsNotOwnedCount > 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Routes a task for disposition approval to the requesting user's supervisors in the
        /// organization. If the user has no supervisors, it returns null before anything is
        /// changed. Otherwise it replaces the task's supervisor links, adds supervisor users and
        /// groups as assignees, marks the task pending approval, saves, posts a fixed note and
        /// returns the task number.
        /// </summary>
        public async Task<string> UpdateDispoAuth(long taskId, long userId, long orgId, long officeId)
        {
            using (var db = _dbFactory())
            {
                // The collections are included because the three Set helpers read or replace them
                // on this tracked entity before the save.
                var task = await db.Tsks
                    .Include(k => k.AssignedUsers)
                    .Include(k => k.UserGroups)
                    .Include(k => k.DispositionAuthorizationTaskSupervisors)
                    .SingleOrDefaultAsync(k => k.Id == taskId);
                
                var userSupervisors = await db.UserSupervisors.Where(x => x.UserId == userId && x.OrganizationId == orgId)
                    .Include(x => x.SupervisorUser)
                    .Include(x => x.SupervisorUserGroup)
                    .ToListAsync();
                
                if (!userSupervisors.Any())
                {
                    return null;
                }
                // Order does not matter among the three helpers, since each touches a different
                // collection, but all must run before SaveChangesAsync.
                SetTaskSupervisors(task, userSupervisors);
                SetTaskUsers(task, userSupervisors);
                SetTaskGroups(task, userSupervisors);

                task.Status = TskStatus.PendingApproval;
                

                await db.SaveChangesAsync();

                await _noteTaskHelper.PostNoteTask(userId, orgId, new[] { taskId }, "Submitted for Disposition",
                    DateTimeOffset.UtcNow, officeId, TskSource.System);
                
                return task.TaskNumber; 
            }
        }

        /// <summary>
        /// The supervisor links are rebuilt from scratch, one per UserSupervisor row, so links to
        /// supervisors no longer on record are dropped.
        /// </summary>
        private void SetTaskSupervisors(Tsk task, List<UserSupervisor> userSupervisors)
        {
            var taskSupervisors =
                userSupervisors.Select(s => new DispositionAuthorizationTaskSupervisor()
                {
                    Tsk_Id = task.Id,
                    UserSupervisor_Id = s.Id
                });
            
            task.DispositionAuthorizationTaskSupervisors.Clear();

            task.DispositionAuthorizationTaskSupervisors = taskSupervisors.ToList();
        }
        
        /// <summary>
        /// Unlike the supervisor links, assigned users are only added. Existing assignees stay, and
        /// a supervisor already assigned is not added twice.
        /// </summary>
        private void SetTaskUsers(Tsk task, List<UserSupervisor> userSupervisors)
        {
            var supervisorUsers = userSupervisors.Where(x => x.SupervisorUserId != null).Select(x => x.SupervisorUser).ToList();
            
            foreach (var user in supervisorUsers)
            {
                if (!task.AssignedUsers.Any(x => x.User_Id == user.Id))
                {
                    task.AssignedUsers.Add(new TskUser
                    {
                        User_Id = user.Id
                    });
                }
            }
        }
        
        /// <summary>
        /// The same additive merge as SetTaskUsers, but for supervisor user groups, matched on
        /// UserGroup_Id.
        /// </summary>
        private void SetTaskGroups(Tsk task, List<UserSupervisor> userSupervisors)
        {
            var supervisorGroups = userSupervisors.Where(x => x.SupervisorUserGroupId != null).Select(x => x.SupervisorUserGroup).ToList();
            
            foreach (var group in supervisorGroups)
            {
                if (!task.UserGroups.Any(x => x.UserGroup_Id == group.Id))
                {
                    task.UserGroups.Add(new UserGroupTsk
                    {
                        UserGroup_Id = group.Id
                    });
                }
            }
        }

        /// <summary>
        /// Posts an item-level system note describing disposition-authorization choices. The note
        /// always starts with "Item" and the item info string. The action suffixes are added only
        /// when they differ from what foundItem already holds, so a note can carry just the item
        /// text.
        /// </summary>
        public async Task AddDispoAuthActionNote(DispoAuthItemActionsView itemActions, long orgId, long officeId, long userId, BsonDocument foundItem)
        {
            var item = await mongoItemHandler.GetItemVm(itemActions.ItemId, orgId, true);
            var itemInfo = ToItemInfoString(item);
            var noteText = "Item " + itemInfo;
            noteText += AddActionNote(foundItem, itemActions.ActionId);
            noteText += AddSecondaryActionNote(foundItem, itemActions.SecondaryActionId);

            await _noteTaskHelper.PostNoteTask(
                userId, 
                orgId,
                new[] { itemActions.TaskId }, 
                noteText,
                DateTimeOffset.UtcNow,
                officeId,
                TskSource.System
                );
        }
        
        /// <summary>
        /// Returns the " - ... set to" suffix when the item has no stored action id, or when the
        /// stored one is null or differs from the new one. It returns an empty string when the
        /// stored id matches.
        /// </summary>
        private string AddActionNote(BsonDocument foundItem, long actionId)
        {
            var noteText = string.Empty;
            using (var db = _dbFactory())
            {
                var action = db.DispositionAuthorizationActions.Find(actionId);
                if (foundItem.TryGetValue("DispositionAuthorizationActionId", out var id) && id != BsonNull.Value)
                {
                    if (id.AsInt64 != action.Id)
                    {
                        noteText = ActionSetTo(action);
                    }
                }
                else
                {
                    noteText = ActionSetTo(action);
                }

                return noteText;
            }
            
        }
        private string ActionSetTo(DispositionAuthorizationAction action)
        {
            return $" - Disposition Authorization Action set to {action.Name}";
        }

        /// <summary>
        /// The same comparison as AddActionNote, for the optional secondary action. A null
        /// secondaryActionId gives an empty suffix without opening a context.
        /// </summary>
        private string AddSecondaryActionNote(BsonDocument foundItem, long? secondaryActionId)
        {
            var noteText = string.Empty;
            if (secondaryActionId != null)
            {
                using (var db = _dbFactory())
                {
                    var action = db.DispositionAuthorizationSecondaryActions.Find(secondaryActionId);
                    if (foundItem.TryGetValue("DispositionAuthorizationSecondaryActionId", out var id) && id != BsonNull.Value)
                    {
                        if (id.AsInt64 != action.Id)
                        {
                            noteText = DispoAuthSecondaryActionToNote(action);
                        }
                    }
                    else
                    {
                        noteText = DispoAuthSecondaryActionToNote(action);
                    }
                }
            }

            return noteText;
        }

        private string DispoAuthSecondaryActionToNote(DispositionAuthorizationSecondaryAction secondaryAction)
        {
            return $" - Disposition Authorization Secondary Action set to {secondaryAction.Name}";
        }
    }
}
