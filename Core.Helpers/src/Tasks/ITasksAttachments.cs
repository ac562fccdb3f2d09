/*
 * Handles the cases, items and people attached to tasks. It sets attachments under an
 * AttachmentsMode, reads them back with owner-restriction flags, checks for restricted ones, and
 * lists owners across several tasks. It also updates dispo auth for a task, formats an item as a
 * string, and records a dispo auth action note against a BSON item document.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Db;
using Core.Db.Models;
using Core.Db.Models.Enums;
using Core.Helpers.GeneralViewModels;
using Core.Db.Mongo;
using MongoDB.Bson;

namespace Core.Helpers.Tasks
{
    public interface ITasksAttachments
    {
        /// <summary>
        /// Takes both the current and the intended restriction state, plus optional review date and
        /// notes alongside their old values. The optional parameters default to false, null or
        /// empty strings.
        /// </summary>
        Task<string> SetTaskAttachments(long taskId, AttachmentsMode mode,
            ICollection<TaskAttachment> taskAttachments, bool isTaskAlreadyRestricted, bool isTaskToBeRestricted,
            long userId, long organizationId, long officeId, long languageTemplateId,
            bool isAutoDispositionOn = false, DateTime? reviewDate = null, string reviewDateNotes = "",
            DateTime? oldReviewDate = null, string oldReviewNotes = "");

        /// <summary>
        /// The combined read takes both the case and the item restriction flags.
        /// </summary>
        Task<List<TaskAttachmentResult>> GetTaskAttachments(long id, long organizationId, long userId,
            bool restrictCasesToOwner, bool restrictItemsToOwner);
            
        /// <summary>
        /// The per-kind reads take only their own restriction flag, and GetTaskPeople takes none.
        /// </summary>
        Task<List<CaseViewModelList>> GetTaskCases(long id, long organizationId, long userId, bool restrictCasesToOwner);

        Task<List<ItemViewModelList>> GetTaskItems(long id, long organizationId, long userId, bool restrictItemsToOwner);

        Task<List<PersonViewModelList>> GetTaskPeople(long id, long organizationId);

        Task<bool> AnyRestrictedAttachments(long id, long organizationId, long userId, bool restrictCasesToOwner, bool restrictItemsToOwner);

        /// <summary>
        /// Synchronous, and takes a collection of task ids rather than a single one.
        /// </summary>
        List<TaskAttachmentsOwners> GetTaskAttachmentsOwners(ICollection<long> taskIds, long organizationId);

        Task<string> UpdateDispoAuth(long taskId, long userId, long orgId, long officeId);

        string ToItemInfoString(ItemViewModel item);

        /// <summary>
        /// Takes the found item as a raw BsonDocument, unlike ToItemInfoString above, which takes
        /// an ItemViewModel.
        /// </summary>
        Task AddDispoAuthActionNote(DispoAuthItemActionsView itemActions, long orgId, long officeId, long userId, BsonDocument foundItem);
    }
}
