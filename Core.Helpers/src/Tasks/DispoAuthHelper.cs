/*
 * Validates disposition authorization tasks and moves them forward, either to a supervisor or to
 * the authorization reviewers. Each submit method first checks the task and then queries the Mongo
 * "items" documents for the task's items, which are found through TaskAttachments rows of type
 * Item. When the checks pass, it records the submission and sends notification emails. Separate
 * checks decide whether supervisor or third-tier approval is needed: they test whether any of the
 * task's items belongs to a category the organization lists as requiring it. Each public method
 * and each private helper opens its own context from the factory.
 */
using Core.Db;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.Auto_Disposition;
using Microsoft.EntityFrameworkCore;
using MongoDB.Bson;
using MongoDB.Driver;
using Core.Helpers.Email;
using Core.Helpers.Helpers;

namespace Core.Helpers.Tasks;

public partial class DispoAuthHelper : IDispoAuthHelper
{
    private readonly Func<TrackerContext> _dbFactory;
    private readonly ITasksAttachments _tasksAttachments;
    private readonly IGeneralEmailService _emailServiceFactory;
    private readonly IOfficeAutoDispositionReviewerHelper _officeAutoDispoReviewerHelper;
    private readonly IItemHelper _itemHelper;
    private readonly ITasksHelper _tasksHelper;
    private readonly IDataCache _dataCache;
    /// <summary>
    /// Bound once in the constructor to the Mongo "items" collection. Every item filter in this
    /// class runs against it, matching item ids to the document "_id".
    /// </summary>
    private readonly IMongoCollection<BsonDocument> _mongoItems;

    public DispoAuthHelper(Func<TrackerContext> dbFactory, IMongoFactory mongoFactory, ITasksAttachments tasksAttachments,
        IGeneralEmailService emailServiceFactory, IOfficeAutoDispositionReviewerHelper officeAutoDispoReviewerHelper,
        IItemHelper itemHelper, ITasksHelper tasksHelper, IDataCache dataCache)
    {
        _dbFactory = dbFactory;
        _tasksAttachments = tasksAttachments;
        _emailServiceFactory = emailServiceFactory;
        _officeAutoDispoReviewerHelper = officeAutoDispoReviewerHelper;
        _itemHelper = itemHelper;
        _tasksHelper = tasksHelper;
        _dataCache = dataCache;
        _mongoItems = mongoFactory.GetCollection<BsonDocument>("items");
    }

    public async Task<string> SubmitTaskToSupervisor(long taskId, long orgId, long officeId, long userId)
    {
        await using var db = _dbFactory();
        var (task, error) = await _tasksHelper.GetAndVerifyDispoAuthTask(db, taskId, orgId);
        if (!string.IsNullOrWhiteSpace(error))
        {
            return error;
        }

        var isSubmittedToSupervisor = await db.DispositionAuthorizationTaskSupervisors
            .AnyAsync(k => k.Tsk_Id == taskId);
        
        // The task is rejected only when a supervisor record exists and the case officer is also
        // notified. A supervisor record on its own lets resubmission proceed.
        if (isSubmittedToSupervisor && task.IsCaseOfficerNotified)
        {
            return "This task has already been submitted to supervisor";
        }

        //Verifying that all attachments have Disposition Authorization Actions set
        var taskItemIds = await GetTaskItemIds(taskId);
        // Actions are checked before dates, so the date message only appears once every item has
        // an action.
        var allItemsActionsSet = await AllItemsActionsSet(taskItemIds);
        if (!allItemsActionsSet)
        {
            return "Please set Disposition Authorization Actions for all Items";
        }

        var taskDatesSet = await AllItemsRequiredDatesSet(taskItemIds);
        if (!taskDatesSet)
        {
            return "Please enter the date for Time Disposition Approval action";
        }

        //Creating dispositionAuthorizationTaskSupervisor record in local DB
        var taskNumber = await _tasksAttachments.UpdateDispoAuth(taskId, userId, orgId, officeId);
        // A null task number from UpdateDispoAuth is reported as a missing supervisor, and no
        // email is sent.
        if (taskNumber == null)
        {
            return "User does not have any supervisor assigned";
        }
            
        //Sending notification email
        await _emailServiceFactory.SendTaskNotificationToSupervisor(taskId, taskNumber, orgId);

        // A null result means success. Any non-null string is an error message for the user, and
        // SubmitTaskToAuthReviewer follows the same convention.
        return null;
    }
    
    public async Task<string> SubmitTaskToAuthReviewer(long taskId, long orgId, long officeId, bool isSupervisorRequired)
    {
        await using var db = _dbFactory();
        var (task, error) = await _tasksHelper.GetAndVerifyDispoAuthTask(db, taskId, orgId);
        if (!string.IsNullOrWhiteSpace(error))
        {
            return error;
        }

        // When a supervisor is required, the task must be Approved and not already submitted for
        // auth review. Without a supervisor, both checks are skipped.
        if (isSupervisorRequired && (task.Status != TskStatus.Approved || task.IsSubmittedForAuthReview))
        {
            return "Unapproved/Submitted task cannot be sent for auth review";
        }

        //Verifying that all required dates are set
        var taskItemIds = await GetTaskItemIds(taskId);
        var taskDatesSet = await AllItemsRequiredDatesSet(taskItemIds);
        if (!taskDatesSet)
        {
            return "Please enter the date for Time Disposition Approval action";
        }

        var reviewers = await _officeAutoDispoReviewerHelper.GetOrgAutoDispoReviewersEmails(orgId, officeId);
        if (!reviewers.Any())
        {
            return "No reviewer found/assigned for task review. Please contact Administrator";
        }
        
        // The flag is saved before the emails are sent and before the non-supervisor status step.
        // A failure in either later step therefore leaves the task marked as submitted.
        task.IsSubmittedForAuthReview = true;
        await db.SaveChangesAsync();
        
        //Sending notification to Disposition Authorization reviewers
        await _emailServiceFactory.SendTaskApprovedForDispoNotificationToAuthReviewers(task.TaskNumber, orgId,
            reviewers);

        //Set dispoAuth Status for tasks without supervisor
        if (!isSupervisorRequired)
        {
            // A non-empty result is returned as the error even though the flag is already saved
            // and the reviewers have been emailed.
            var result = await SetDispoAuthStatusForNonSupervisorTasks(taskId, orgId);
            if (!string.IsNullOrWhiteSpace(result))
            {
                return result;
            }
        }

        return null;
    }

    public async Task<bool> IsSupervisorRequired(long taskId, long orgId)
    {
        var filter = Builders<BsonDocument>.Filter;
        await using var db = _dbFactory();

        // The organization's categories that need secondary approval, as category ids compared
        // against each item document's CategoryId.
        var requiredCategoriesIds = await db.RequiredSecondaryApprovals
            .Where(a => a.OrganizationId == orgId)
            .Select(a => a.CategoryId)
            .ToListAsync();

        var itemIds = await db.TaskAttachments
            .Where(ta => ta.EntityType == TaskAttachmentType.Item)
            .Where(ta => ta.TaskId == taskId)
            .Select(ta => ta.EntityId)
            .ToListAsync();

        var byItemId = filter.In("_id", itemIds);
        var byCategoryId = filter.In("CategoryId", requiredCategoriesIds);
        // True when at least one attached item falls in a required category. If either list is
        // empty, the $in filter matches nothing and the result is false.
        var isSupervisorRequired = await _mongoItems.Find(byItemId & byCategoryId).AnyAsync();

        return isSupervisorRequired;
    }

    public async Task<bool> IsThirdTierApprovalRequired(long taskId, long orgId)
    {
        var filter = Builders<BsonDocument>.Filter;
        await using var db = _dbFactory();

        var requiredCategoriesIds = await db.RequiredTertiaryApprovals
            .Where(a => a.OrganizationId == orgId)
            .Select(a => a.CategoryId)
            .ToListAsync();

        var itemIds = await db.TaskAttachments
            .Where(ta => ta.EntityType == TaskAttachmentType.Item)
            .Where(ta => ta.TaskId == taskId)
            .Select(ta => ta.EntityId)
            .ToListAsync();

        var byItemId = filter.In("_id", itemIds);
        var byCategoryId = filter.In("CategoryId", requiredCategoriesIds);
        var isThirdTierApprovalRequired = await _mongoItems.Find(byItemId & byCategoryId).AnyAsync();

        return isThirdTierApprovalRequired;
    }

    /// <summary>
    /// Same check as the overload above, but it reads item ids from attachments the caller already
    /// loaded instead of querying TaskAttachments.
    /// </summary>
    public async Task<bool> IsSupervisorRequired(ICollection<TaskAttachment> taskAttachments, long orgId)
    {
        var filter = Builders<BsonDocument>.Filter;
        await using var db = _dbFactory();

        var requiredCategoriesIds = await db.RequiredSecondaryApprovals
            .Where(a => a.OrganizationId == orgId)
            .Select(a => a.CategoryId)
            .ToListAsync();

        var itemIds = taskAttachments.Where(a => a.EntityType == TaskAttachmentType.Item).Select(a => a.EntityId)
            .ToList();

        var byItemId = filter.In("_id", itemIds);
        var byCategoryId = filter.In("CategoryId", requiredCategoriesIds);
        var isSupervisorRequired = await _mongoItems.Find(byItemId & byCategoryId).AnyAsync();

        return isSupervisorRequired;
    }

    private async Task<long[]> GetTaskItemIds(long taskId)
    {
        await using var db = _dbFactory();
        return await db.TaskAttachments
            .Where(a => a.EntityType == TaskAttachmentType.Item && a.TaskId == taskId)
            .Select(ta => ta.EntityId)
            .ToArrayAsync();
    }

    private async Task<bool> AllItemsActionsSet(long[] itemIds)
    {
        var filter = Builders<BsonDocument>.Filter;

        var byIds = filter.In("_id", itemIds);

        // The field must exist and be stored as Int64. A null value or an Int32 value does not
        // count as set.
        var actionSet = filter.Exists("DispositionAuthorizationActionId") &
                        filter.Type("DispositionAuthorizationActionId", BsonType.Int64);

        var secondaryActionSet = filter.Exists("DispositionAuthorizationSecondaryActionId") &
                                 filter.Type("DispositionAuthorizationSecondaryActionId", BsonType.Int64);

        // Either the primary action or the secondary action is enough for an item to pass.
        var byIdsAndActions = byIds & (actionSet | secondaryActionSet);

        var foundItemsCount = await _mongoItems.Find(byIdsAndActions).CountDocumentsAsync();

        // Compares the matching document count with the number of ids. For example, 3 ids with 2
        // items having actions gives 2 ≠ 3, so false. An empty array gives 0 == 0, so true. A
        // duplicated id or an id with no Mongo document makes the count fall short, so false.
        return foundItemsCount == itemIds.Length;
    }

    private async Task<bool> AllItemsRequiredDatesSet(long[] itemIds)
    {
        // The action id is resolved by its name through the cache, so the filter below depends on
        // that name being present there.
        var timedDispositionApprovalActionId = _dataCache.GetDispositionAuthActionId("Timed Disposition Approval");

        var filter = Builders<BsonDocument>.Filter;

        var byIds = filter.In("_id", itemIds);

        var byDispoAuthActionId = filter.Eq("DispositionAuthorizationActionId", timedDispositionApprovalActionId);
        // A DisposeAfterDate that is missing or explicitly null counts as not entered. Any stored
        // value passes.
        var byEmptyDisposeAfterDate = filter.Exists("DisposeAfterDate", false) |
                                      filter.Eq("DisposeAfterDate", BsonNull.Value);

        var byIdsAndActionAndDate = byIds & byDispoAuthActionId & byEmptyDisposeAfterDate;

        // Searches for an offending item and inverts the result. Items with other actions are not
        // checked, and an empty id list yields true.
        var anyInvalidItems = await _mongoItems.Find(byIdsAndActionAndDate).AnyAsync();

        return !anyInvalidItems;
    }
}
