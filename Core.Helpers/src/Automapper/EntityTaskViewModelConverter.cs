/*
 * Copies a task entity into an EntityTaskViewModel, reusing the destination when AutoMapper passes
 * one. The caller must put a bool under the DetailedView key in the mapping options, because that
 * flag decides whether the message, notes and user logins are copied. Assigned users and user
 * groups become id/text pairs and attachments become entity id/type pairs. Template fields fall
 * back to defaults when the template or its type is absent.
 */
using AutoMapper;
using Core.Db.Models;
using Core.Helpers.GeneralViewModels;
using System.Linq;

namespace Core.Helpers.Automapper
{
    public class EntityTaskViewModelConverter : ITypeConverter<Tsk, EntityTaskViewModel>
    {
        public const string DetailedView = "DetailedView";

        public EntityTaskViewModel Convert(Tsk taskSource, EntityTaskViewModel destination, ResolutionContext context)
        {
            var result = destination ?? new EntityTaskViewModel();
            // Throws if the key is missing or its value is not a bool, so every Map call to this
            // type needs the item set.
            var detailedView = (bool)context.Options.Items[DetailedView];

            result.Id = taskSource.Id;
            result.TaskNumber = taskSource.TaskNumber;
            result.UserId = taskSource.User_Id;
            result.UserGroupId = taskSource.UserGroup_Id;
            result.Title = taskSource.Title;
            // Brief views get an empty message rather than null, while the Notes below become
            // null.
            result.Message = detailedView ? taskSource.Message : string.Empty;
            result.DateCreated = taskSource.DateCreated;
            result.DateUpdated = taskSource.DateUpdated;
            result.SourceId = taskSource.Source;
            result.StatusId = taskSource.Status;
            result.AssignedUsers = taskSource.AssignedUsers.Select(au => new TypeaheadResult<long>
            {
                Id = au.User.Id,
                Text = au.User.Name + (detailedView ? $" ({au.User.UserName})" : string.Empty)
            }).ToList();
            result.UserGroups = taskSource.UserGroups.Select(ug => new TypeaheadResult<long>
            {
                Id = ug.UserGroup.Id,
                Text = ug.UserGroup.Name
            }).ToList();
            result.Notes = detailedView ? taskSource.Notes.ToList() : null;
            result.OfficeId = taskSource.OfficeId;
            result.IsForbidden = taskSource.IsForbidden;

            result.Entities = taskSource.TaskAttachments.Select(x => new TaskEntityModel
            {
                EntityId = x.EntityId,
                EntityType = x.EntityType,
            }).ToList();

            result.IsOwner = taskSource.IsOwner;
            result.DueDate = taskSource.DueDate;
            // With no template, TaskTemplateId is 0, TaskTypeId is 0, TaskType is null,
            // TaskSubTypeId is null and TaskSubType is empty.
            result.TaskTemplateId = taskSource.TaskTemplateId ?? 0;
            result.TaskType = taskSource.TaskTemplate?.TaskType?.Name;
            result.TaskTypeId = taskSource.TaskTemplate?.TaskType?.Id ?? 0;
            result.TaskSubTypeId = taskSource.TaskTemplate?.TaskSubTypeId;
            result.TaskSubType = taskSource.TaskTemplate?.TaskSubType?.Name ?? string.Empty;

            return result;
        }
    }
}
