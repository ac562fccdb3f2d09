// Stand-in for the mail host behind Core.Helpers.Email.IGeneralEmailService: each notification the task code
// would send is kept in Outbox, with its recipients and texts, and nothing is delivered.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Db.Models;
using Core.Helpers.Email;

namespace Stubs.Email
{
    public class OutboxEmailService : IGeneralEmailService
    {
        public List<OutboxMessage> Outbox { get; } = new();

        public Task SendTaskEmailNotifications(Tsk task, long userId, string noteContext, string attachmentsContext)
        {
            return Keep(TaskMessage(nameof(SendTaskEmailNotifications), task, noteContext, attachmentsContext));
        }

        public Task SendTaskEmailFormattedNotifications(Tsk task, long userId, string noteContext, string attachmentsContext, EditedTaskBasicInfo oldValues, EditedTaskBasicInfo newValues)
        {
            var message = TaskMessage(nameof(SendTaskEmailFormattedNotifications), task, noteContext, attachmentsContext);
            message.OldValues = oldValues;
            message.NewValues = newValues;
            return Keep(message);
        }

        // The supervisors are looked up by the mail host; the stand-in has no database, so To stays empty.
        public Task SendTaskNotificationToSupervisor(long taskId, string taskNumber, long orgId)
        {
            return Keep(new OutboxMessage { Kind = nameof(SendTaskNotificationToSupervisor), TaskNumber = taskNumber });
        }

        public Task SendTaskApprovedForDispoNotificationToAuthReviewers(string taskNumber, long orgId, List<string> reviewerEmails)
        {
            return Keep(new OutboxMessage { Kind = nameof(SendTaskApprovedForDispoNotificationToAuthReviewers), TaskNumber = taskNumber, To = reviewerEmails.ToList() });
        }

        // Addressed to the task's assigned users that have an email; groups are not expanded.
        private static OutboxMessage TaskMessage(string kind, Tsk task, string noteContext, string attachmentsContext) => new()
        {
            Kind = kind,
            TaskNumber = task.TaskNumber,
            To = task.AssignedUsers.Select(u => u.User?.Email).Where(e => !string.IsNullOrWhiteSpace(e)).ToList(),
            NoteContext = noteContext,
            AttachmentsContext = attachmentsContext
        };

        private Task Keep(OutboxMessage message)
        {
            Outbox.Add(message);
            return Task.CompletedTask;
        }
    }

    public class OutboxMessage
    {
        public string Kind { get; set; }
        public string TaskNumber { get; set; }
        public List<string> To { get; set; } = new();
        public string NoteContext { get; set; }
        public string AttachmentsContext { get; set; }
        public EditedTaskBasicInfo OldValues { get; set; }
        public EditedTaskBasicInfo NewValues { get; set; }
    }
}
