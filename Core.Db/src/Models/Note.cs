/*
 * Entity classes for notes and their histories. Note holds the shared note fields; NoteModel<K>
 * adds a Histories collection keyed by NoteId, and the item, case, person and task note classes
 * each close it over their own history type. NoteTask links a note to a Tsk and, when IsForbidden
 * is set, blanks its Note fields during serialization and puts them back afterwards. NoteView and
 * NoteViewModelRequest extend Note with an organization and a note type, and the remaining classes
 * hold the category, category-organization and shared-item rows.
 */
using System;
using System.Collections.Generic;
using Core.Db.Helpers;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;
using System.Runtime.Serialization;
using System.Linq;
using Toolbelt.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    
    /// <summary>
    /// K is the history row type, and its NoteId column is the foreign key back to this note.
    /// </summary>
    public class NoteModel<K> : Note
    {
        [ForeignKey("NoteId")]
        public virtual ICollection<K> Histories { get; set; }
    }

    public class NoteItem : NoteModel<NoteHistoryItem>
    {
        /// <summary>
        /// Of the note classes, only item notes carry a NoteSharedItem, whose NoteItemId points
        /// back here.
        /// </summary>
        public virtual NoteSharedItem SharedItem { get; set; }
    }

    public class NoteCase : NoteModel<NoteHistoryCase>
    { }

    public class NotePerson : NoteModel<NoteHistoryPerson>
    { }

    public class NoteTask : NoteModel<NoteHistoryTask>, IDbEntity, IClpEntityContainer, ICLPEntity
    {
        /// <summary>
        /// These two hide Note's NoteCategoryId and NoteCategory: code holding a NoteTask reference
        /// reaches these unmapped copies, and code holding a Note reference reaches the stored
        /// ones.
        /// </summary>
        [NotMapped]
        public long? NoteCategoryId { get; set; }
        [NotMapped]
        public NoteCategory NoteCategory { get; set; }
        public long TskId { get; set; }

        [ForeignKey("TskId")]
        [JsonIgnore]
        public virtual Tsk Tsk { get; set; }
        /// <summary>
        /// Source for Note. Source is from table TaskSources, This will allow us to designate the source of the task (example, evidence & property )
        /// </summary>
        [Column("Source_Id")]
        public TskSource? Source { get; set; }

        [NotMapped]
        public long OrganizationId { get; }

        #region ICLPEntryPoint impementation

        /// <summary>
        /// NoteTask lists ICLPEntity again, so these explicit members replace Note's for task
        /// notes, and ModelType reports Tasks instead of Notes.
        /// </summary>
        [JsonIgnore]
        ICLPEntity IClpEntityContainer.Entity => this;
        [JsonIgnore]
        ModelType ICLPEntity.ModelType => ModelType.Tasks;
        [JsonIgnore]
        bool ICLPEntity.CanBeRestricted => true;
        #endregion
        /// <summary>
        /// Overrides Note.IsForbidden; the serialization hooks below read it.
        /// </summary>
        [NotMapped]
        public override bool IsForbidden { get; set; }
        /// <summary>
        /// Before serialising a forbidden note, every writable Note property is cleared, so only
        /// non-Note fields such as TaskNumber go out. The values are put back once output is done.
        /// </summary>
        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            // When the note is not forbidden nothing is cleared, and the snapshot stays null so
            // OnSerializedMethod returns at once.
            if (IsForbidden)
            {
                _forbiddenSnapshot = new Dictionary<PropertyInfo, object>();
                // Using typeof(Note) limits this to properties Note declares, so Tsk, Source,
                // TaskNumber and Histories are untouched; IsForbidden is declared on Note, so it
                // is cleared and restored along with the rest.
                var noteProperties = typeof(Note).GetProperties();
                foreach (var prop in noteProperties)
                {
                    // Read-only members such as OwnerId are skipped; value-type properties such as
                    // Id and Date get their default value, because reflection turns a null
                    // argument into a zeroed value.
                    if (prop.CanWrite)
                    {
                        _forbiddenSnapshot[prop] = prop.GetValue(this);
                        prop.SetValue(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Holds the cleared values between the two callbacks, and is null whenever no forbidden
        /// serialization is in progress.
        /// </summary>
        private Dictionary<PropertyInfo, object> _forbiddenSnapshot;

        [OnSerialized]
        internal void OnSerializedMethod(StreamingContext context)
        {
            if (_forbiddenSnapshot == null) return;
            foreach (var entry in _forbiddenSnapshot)
            {
                entry.Key.SetValue(this, entry.Value);
            }
            // Reset so that a later serialization of a note that is not forbidden restores no
            // stale values.
            _forbiddenSnapshot = null;
        }
        /// <summary>
        /// Null when Tsk is not loaded; Tsk is not a Note property, so the task number survives the
        /// forbidden clearing.
        /// </summary>
        [NotMapped]
        public string TaskNumber => Tsk?.TaskNumber;

        /// <summary>
        /// The second line of a system note, shown under Text; not stored.
        /// </summary>
        [NotMapped]
        public string Detail { get; set; }

        /// <summary>
        /// Example: Text "Moved" with Detail "to Shelf 2" gives "Moved&lt;br&gt;to Shelf 2"; a null
        /// or empty Detail returns Text alone.
        /// </summary>
        public override string ToString() => string.IsNullOrEmpty(Detail) ? Text : $"{Text}<br>{Detail}";

        /// <summary>
        /// Same NoteId foreign key as the base class, but task note histories are kept out of JSON.
        /// </summary>
        [ForeignKey("NoteId")]
        [JsonIgnore]
        public override ICollection<NoteHistoryTask> Histories { get; set; }
    }

    public class NoteHistoryItem : NoteHistory
    { }

    public class NoteHistoryCase : NoteHistory
    { }

    public class NoteHistoryPerson : NoteHistory
    { }

    /// <summary>
    /// Task histories also store the Source_Id column, as NoteTask does.
    /// </summary>
    public class NoteHistoryTask : NoteHistory
    {
        /// <summary>
        /// Source for Note. Source is from table TaskSources, This will allow us to designate the source of the task (example, evidence & property )
        /// </summary>
        [Column("Source_Id")]
        public TskSource? Source { get; set; }
    }
    public class Note : INoteBase, ICLPEntity
    {
        #region Properties
        /// <summary>
        /// Db unique id
        /// </summary>
        public long Id { get; set; }

        [TrackerMaxLength]
        public string Text { get; set; }

        /// <summary>
        /// Creation Date
        /// </summary>
        public DateTimeOffset Date { get; set; }

        /// <summary>
        /// Db table entity related
        /// </summary>
        [Index]
        public long EntityId { get; set; }

        /// <summary>
        /// Creator of the note
        /// </summary>
        public long UserId { get; set; }
        [ForeignKey("UserId")]
        [JsonIgnore]
        public User User { get; set; }

        /// <summary>
        /// Category
        /// </summary>
        public long? NoteCategoryId { get; set; }

        [ForeignKey("NoteCategoryId")]
        public NoteCategory NoteCategory { get; set; }

        /// <summary>
        /// New notes start active unless code sets Active to false.
        /// </summary>
        public bool Active { get; set; } = true;

        /// <summary>
        /// Office 
        /// </summary>
        public long OfficeId { get; set; }

        [ForeignKey("OfficeId")]
        [JsonIgnore]
        public Office Office { get; set; }
        #endregion

        #region ICLPEntity implementation
        ModelType ICLPEntity.ModelType => ModelType.Notes;
        bool ICLPEntity.CanBeRestricted => true;
        #endregion
        #region IHasOwner impementation
        /// <summary>
        /// Virtual so that NoteTask can override it and drive its serialization hooks.
        /// </summary>
        [NotMapped]
        public virtual bool IsForbidden { get; set; }
        /// <summary>
        /// OwnerId is always UserId, the creator, and has no setter.
        /// </summary>
        [NotMapped]
        public long? OwnerId => UserId;
        #endregion
    }

    /// <summary>
    /// History row for a note, with its own text, date, creator and category, linked to the note by
    /// the indexed NoteId.
    /// </summary>
    public class NoteHistory : INoteHistoryBase
    {
        /// <summary>
        /// Db unique id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Note Content/Comments
        /// </summary>
        [TrackerMaxLength]
        public string Text { get; set; }

        /// <summary>
        /// Date
        /// </summary>
        public DateTimeOffset Date { get; set; }

        /// <summary>
        /// Db table entity related
        /// </summary>
        [Index]
        public long NoteId { get; set; }


        /// <summary>
        /// Creator of the note
        /// </summary>
        public long UserId { get; set; }

        [ForeignKey("UserId")]
        public User User { get; set; }

        /// <summary>
        /// Category
        /// </summary>
        public long? NoteCategoryId { get; set; }

        [ForeignKey("NoteCategoryId")]
        public NoteCategory NoteCategory { get; set; }
        public bool Active { get; set; } = true;

    }
    /// <summary>
    /// Note plus an organization and a note type; its container Entity is the object itself, as
    /// with Medium.
    /// </summary>
    public class NoteViewModelRequest : Note, Mongo.INote, IClpEntityContainer
    {
        public long OrganizationId { get; set; }
        public NoteTypeEnum NoteType { get; set; }

        public bool IsForbiddenToUpdate { get; set; }

        public long EntityOrganizationId { get; set; }

        ICLPEntity IClpEntityContainer.Entity => this;
    }

    /// <summary>
    /// Maps to NotesView instead of a notes table, with the same extra fields as
    /// NoteViewModelRequest.
    /// </summary>
    [Table("NotesView")]
    public class NoteView : Note, Mongo.INote, IDbEntity, IClpEntityContainer
    {
        public long OrganizationId { get; set; }
        public NoteTypeEnum NoteType { get; set; }

        public bool IsForbiddenToUpdate { get; set; }

        public long EntityOrganizationId { get; set; }

        ICLPEntity IClpEntityContainer.Entity => this;
    }
    public class NoteCategory
    {
        /// <summary>
        /// Primary key
        /// </summary>
        [Key]
        public long Id { get; set; }

        #region Non-Required

        /// <summary>
        /// Required
        /// </summary>
        [Required(ErrorMessage = "Name is required")]
        public string Name { get; set; }

        #endregion

        public ICollection<NoteCategoryOrganization> Organizations { get; set; }

        /// <summary>
        /// Organizations starts empty so a new category can take links without a null check.
        /// </summary>
        public NoteCategory()
        {
            Organizations = new List<NoteCategoryOrganization>();
        }
    }
    /// <summary>
    /// Join row between a NoteCategory and an Organization through the two underscore-named ids.
    /// </summary>
    public class NoteCategoryOrganization
    {
        #region Properties

        public long NoteCategory_Id { get; set; }
        [ForeignKey("NoteCategory_Id ")]
        public NoteCategory Category { get; set; }
        public long Organization_Id { get; set; }

        [ForeignKey("Organization_Id")]
        [JsonIgnore]
        public Organization Organization { get; set; }

        #endregion
    }
    /// <summary>
    /// Links a NoteItem to the organization named by ItemCreatingOrgId, with a flag for whether the
    /// item has been returned.
    /// </summary>
    public class NoteSharedItem
    {
        /// <summary>
        /// Db unique id
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        public long NoteItemId { get; set; }
        [ForeignKey("NoteItemId")]
        public NoteItem NoteItem { get; set; }
        public long ItemCreatingOrgId { get; set; }
        [ForeignKey("ItemCreatingOrgId")]
        public Organization ItemCreatingOrg { get; set; }
        public bool IsItemReturned { get; set; }
    }
}
