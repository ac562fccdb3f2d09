/*
 * A task entity with a single assignee user or group, a template, type and subtype, a status, a
 * due date, media fields and collections of assignees, notes, attachments, groups, forms and
 * supervisors. Serialization hooks blank every writable property of a task marked IsForbidden and
 * put the values back afterward. They share the _forbiddenSnapshot field, so OnSerializing must be
 * followed by OnSerialized on the same object. The file also holds the attachment row, a comparer
 * that matches attachments by task, entity id and type, form value rows, and task-group and
 * task-user join rows.
 */
using Core.Db.Helpers;
using Core.Db.JsonConverters;
using Core.Db.Models.Enums;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using System.Linq;
using System.Runtime.Serialization;
using System.Reflection;

namespace Core.Db.Models
{
    public class Tsk : IDbEntity, ICLPEntity, IHasOwner, IClpEntityContainer
    {
        public Tsk()
        {
            // Only Notes starts empty; the other collections stay null on a new task.
            Notes = new List<NoteTask>();
        }
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        public string TaskNumber { get; set; }

        public long? User_Id { get; set; }
        [ForeignKey("User_Id")]
        public User User { get; set; }

        public long? UserGroup_Id { get; set; }
        [ForeignKey("UserGroup_Id")]
        [JsonIgnore]
        public UserGroup UserGroup { get; set; }

        public string Title { get; set; }
        public string Message { get; set; }
        public DateTimeOffset DateCreated { get; set; }
        public DateTimeOffset? DateUpdated { get; set; }
        /// <summary>
        /// This read-only value returns the update time when one is set, otherwise the creation
        /// time.
        /// </summary>
        public DateTimeOffset LastActionDate => DateUpdated ?? DateCreated;
        /// <summary>
        /// Both enums are stored in columns ending in _Id, and a task may have no source.
        /// </summary>
        [Column("Source_Id")]
        public TskSource? Source { get; set; }
        [Column("Status_Id")]
        public TskStatus Status { get; set; }

        public long? TaskTemplateId { get; set; }
        [ForeignKey("TaskTemplateId")]
        public TaskTemplate TaskTemplate { get; set; }

        /// <summary>
        /// No ForeignKey attribute is used here; the link rests on the TaskType/TaskTypeId naming.
        /// </summary>
        public long TaskTypeId { get; set; }
        public TaskType TaskType { get; set; }

        public long? TaskSubTypeId { get; set; }
        public TaskSubType TaskSubType { get; set; }

        public DateTimeOffset? DueDate { get; set; }

        [JsonIgnore]
        public virtual ICollection<TskUser> AssignedUsers { get; set; }
        public virtual ICollection<NoteTask> Notes { get; set; }
        public virtual ICollection<TaskAttachment> TaskAttachments { get; set; }
        public virtual ICollection<TskGroup> AssignedGroups { get; set; }
        [System.Text.Json.Serialization.JsonIgnore]
        public virtual ICollection<UserGroupTsk> UserGroups { get; set; }
        public virtual ICollection<TskForm> Forms { get; set; }
        public virtual ICollection<DispositionAuthorizationTaskSupervisor> DispositionAuthorizationTaskSupervisors { get; set; }
        [NotMapped]
        public ICollection<Mongo.ItemViewModel> Items { get; set; }

        /// <summary>
        /// An index on OrganizationId supports finding tasks by organization.
        /// </summary>
        [Toolbelt.ComponentModel.DataAnnotations.Schema.Index("IX_TaskOrganizationId")]
        public long OrganizationId { get; set; }
        public long OfficeId { get; set; }

        public long? RootMediaFolderId { get; set; }
        public int MediaAmount { get; set; }
        public bool IsSubmittedForAuthReview { get; set; }
        public bool IsCaseOfficerNotified { get; set; }

        [NotMapped]
        public bool IsOwner { get; set; }

        /// <summary>
        /// Empty is one shared instance whose collections are ordinary Lists, so anything added
        /// through it is seen by every later reader of Empty.
        /// </summary>
        public static Tsk Empty { get; } = new Tsk
        {
            AssignedUsers = new List<TskUser>(),
            UserGroups = new List<UserGroupTsk>(),
            Notes = new List<NoteTask>()
        };

        /// <summary>
        /// This method always returns an empty string and reads none of its arguments.
        /// </summary>
        public string ToCsvString(Dictionary<string, string> formattedFields, long userId, bool restrictMedia, TrackerContext db) => string.Empty;

        ModelType ICLPEntity.ModelType => ModelType.Tasks;

        bool ICLPEntity.CanBeRestricted => true;

        [NotMapped]
        public bool IsForbidden { get; set; }

        /// <summary>
        /// A task never reports an owner id.
        /// </summary>
        [NotMapped]
        public long? OwnerId => null;

        ICLPEntity IClpEntityContainer.Entity => this;

        /// <summary>
        /// Runs only for serializers that honor OnSerializing. When IsForbidden is set, every
        /// writable property is nulled on this very object before output, and the values are put
        /// back once output is done.
        /// </summary>
        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            // When IsForbidden is false nothing is saved, so the snapshot stays null and
            // OnSerializedMethod returns at once.
            if (IsForbidden)
            {
                _forbiddenSnapshot = new Dictionary<PropertyInfo, object>();
                // The property list comes from typeof(Tsk), not GetType(), so properties declared
                // only on a subclass are left alone.
                var props = typeof(Tsk).GetProperties();
                foreach (PropertyInfo prop in props)
                {
                    // Read-only properties such as LastActionDate, OwnerId and Empty are skipped.
                    // LastActionDate still reads the default time while DateCreated is blanked.
                    if (prop.CanWrite)
                    {
                        _forbiddenSnapshot[prop] = prop.GetValue(this);
                        // A null value sets a value-type property to its default. For example, an
                        // Id of 42 is saved and then becomes 0, and IsForbidden itself becomes
                        // false until it is restored.
                        prop.SetValue(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// This field holds the original values between the two hooks and is null when no forbidden
        /// output is in progress.
        /// </summary>
        private Dictionary<PropertyInfo, object> _forbiddenSnapshot;

        [OnSerialized]
        internal void OnSerializedMethod(StreamingContext context)
        {
            if (_forbiddenSnapshot == null) return;
            foreach (var entry in _forbiddenSnapshot)
            {
                // Every saved value is written back, including value types that were zeroed, so an
                // Id of 42 returns to 42.
                entry.Key.SetValue(this, entry.Value);
            }
            // Clearing the snapshot makes an extra OnSerialized call do nothing.
            _forbiddenSnapshot = null;
        }
    }

    public class TaskAttachmentResult
    {
        public long Id { get; set; }
        public string Text { get; set; }
        public DateTime? ReviewDate { get; set; }
        public TaskAttachmentType Type { get; set; }
        public string ReviewDateNotes { get; set; }
        public string ErrorCorrectionAction { get; set; }
        public long? ErrorCorrectionActionId { get; set; }
    }

    public class TaskAttachment
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        [Required]
        [JsonConverter(typeof(StringToLongConverter))]
        public long TaskId { get; set; }
        [ForeignKey("TaskId")]
        [JsonIgnore]
        public Tsk Task { get; set; }
        /// <summary>
        /// EntityId is the first column of a composite index with EntityType, so lookups by
        /// EntityId alone, or by EntityId and type, can use it.
        /// </summary>
        [Required]
        [Toolbelt.ComponentModel.DataAnnotations.Schema.Index("IX_TaskEntityIdAndType", 1)]
        public long EntityId { get; set; }
        [Required]
        [Toolbelt.ComponentModel.DataAnnotations.Schema.Index("IX_TaskEntityIdAndType", 2)]
        public TaskAttachmentType EntityType { get; set; }
        /// <summary>
        /// An attachment may have no task action.
        /// </summary>
        public long? TaskActionId { get; set; }
        public TaskAction TaskAction { get; set; }
    }

    public class TaskAttachmentComparer : IEqualityComparer<TaskAttachment>
    {
        public bool Equals(TaskAttachment x, TaskAttachment y)
        {
            // This also covers the case where both are null.
            if (ReferenceEquals(x, y)) return true;

            if (x == null || y == null) return false;

            // Id is not compared, so two rows with different Ids but the same task, entity and
            // type count as duplicates.
            return x.TaskId == y.TaskId && x.EntityId == y.EntityId && x.EntityType == y.EntityType;
        } 

        public int GetHashCode(TaskAttachment attachment)
        {
            if (attachment == null) return 0;

            int taskIdHashCode = attachment.TaskId.GetHashCode();

            int entityIdHashCode = attachment.EntityId.GetHashCode();

            int entityTypeHashCode = attachment.EntityType.GetHashCode();

            // XOR keeps equal attachments on equal hashes. For example, TaskId 5 and EntityId 5
            // with a type of underlying value 0 give 5 ^ 5 ^ 0 = 0, and swapping TaskId with
            // EntityId gives the same hash.
            return taskIdHashCode ^ entityIdHashCode ^ entityTypeHashCode;
        }
    }

    public class TskForm
    {
        [Key]
        public long Id { get; set; }
        public long TskId { get; set; }
        [ForeignKey("TskId")]

        public Tsk Tsk { get; set; }

        public long FormId { get; set; }
        [ForeignKey("FormId")]
        public Form Form { get; set; }

        /// <summary>
        /// The values filled in for one form attached to one task.
        /// </summary>
        public virtual ICollection<TskFormValue> FormValues { get; set; }
    }
    public class TskFormValue
    {
        [Key]
        public long Id { get; set; }
        public long TskFormId { get; set; }
        [ForeignKey("TskFormId")]

        public TskForm TskForm { get; set; }

        [MaxLength(255)]
        public string FieldName { get; set; }
        /// <summary>
        /// Several value columns of different kinds sit side by side, and nothing in this class
        /// limits how many are filled.
        /// </summary>
        public FormFieldType FieldType { get; set; }

        public string StringField { get; set; }
        public double? NumberField { get; set; }
        public DateTimeOffset? DateField { get; set; }
        public bool? BoolField { get; set; }
        public string ObjectSerializedField { get; set; }
    }
    /// <summary>
    /// A join row linking one task to one group by their two ids.
    /// </summary>
    public class TskGroup
    {
        public long Group_Id { get; set; }
        [ForeignKey("Group_Id")]
        public Group Group { get; set; }

        public long Tsk_Id { get; set; }
        [ForeignKey("Tsk_Id")]
        public Tsk Tsk { get; set; }
    }
    /// <summary>
    /// A join row linking one task to one assigned user.
    /// </summary>
    public class TskUser
    {
        public long Tsk_Id { get; set; }
        [ForeignKey("Tsk_Id")]
        public Tsk Task { get; set; }
        public long User_Id { get; set; }
        [ForeignKey("User_Id")]
        public User User { get; set; }
    }
}
