/*
 * View-model classes for notes, people, person history and tags. Notes and people also implement
 * ICLPEntity and IClpEntityContainer, so shared code can read an office, model type, restriction
 * flag and owner without knowing the concrete class. A note reports its own OfficeId, can be
 * restricted and takes its owner from UserId. A person reports office 0, cannot be restricted and
 * has no owner. PersonHistoryMongo stores a PersonViewModel snapshot as a history record, and
 * TagViewModelComparer lets tag collections be de-duplicated by id.
 */
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Reports;
using System;
using System.Collections.Generic;

namespace Core.Db.Mongo
{
    public class NoteViewModel : INote, ICLPEntity, IClpEntityContainer
    {
        public long Id { get; set; }

        public long EntityId { get; set; }

        /// <summary>
        /// NotMapped keeps this display value out of the persistence mapping, and the same holds
        /// for NoteTypeName and IsForbidden below.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string EntityName { get; set; }

        public string Text { get; set; }

        public long UserId { get; set; }

        public long? LastEditedById { get; set; }

        public long? NoteCategoryId { get; set; }

        public string NoteCategory { get; set; }

        public long OfficeId { get; set; }

        public DateTimeOffset Date { get; set; }

        public DateTimeOffset? LastEditedOn { get; set; }

        public NoteTypeEnum NoteType { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string NoteTypeName { get; set; }

        /// <summary>
        /// A newly constructed note is active unless a caller or deserializer sets otherwise.
        /// </summary>
        public bool Active { get; set; } = true;

        public bool IsForbiddenToUpdate { get; set; }

        public long OrganizationId { get; set; }

        public long EntityOrganizationId { get; set; }

        /// <summary>
        /// These explicit members are seen only through ICLPEntity, and every note reports the
        /// Notes model type and can be restricted.
        /// </summary>
        long ICLPEntity.OfficeId => OfficeId;
        ModelType ICLPEntity.ModelType => ModelType.Notes;

        bool ICLPEntity.CanBeRestricted => true;

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool IsForbidden { get; set; }

        /// <summary>
        /// For a note the owner is its author UserId, so OwnerId is never null here.
        /// </summary>
        public long? OwnerId => UserId;

        /// <summary>
        /// The container hands back the note itself as its entity.
        /// </summary>
        ICLPEntity IClpEntityContainer.Entity => this;
    }

    public class PersonViewModel : ICustomData, ICLPEntity, IClpEntityContainer
    {
        /// <summary>
        /// These lists start empty rather than null on a newly constructed person.
        /// </summary>
        public List<FormDatumPersonMongo> FormData { get; set; } = new List<FormDatumPersonMongo>();

        public List<long> Notes { get; set; } = new List<long>();

        public List<long> Media { get; set; } = new List<long>();

        public List<long> ExternalOrganizationIds { get; set; } = new List<long>();

        public List<long> PreviousExternalOrganizationIds { get; set; } = new List<long>();

        public long Id { get; set; }
        public Guid Guid { get; set; }

        public long OrganizationId { get; set; }

        public long? UserId { get; set; }
        public DateTime CreateDateTime { get; set; }
        public DateTime? UpdatedDateTime { get; set; }
        public bool? IsDeleted { get; set; }

        [TrackerMaxLength]
        public string BusinessName { get; set; }
        public string BusinessNameLC { get; set; }

        public string Name { get; set; }
        public string NameLC { get; set; }

        [TrackerMaxLength]
        public string FirstName { get; set; }
        public string FirstNameLC { get; set; }

        [TrackerMaxLength]
        public string MiddleName { get; set; }
        public string MiddleNameLC { get; set; }

        [TrackerMaxLength]
        public string LastName { get; set; }
        public string LastNameLC { get; set; }

        [TrackerMaxLength]
        public string Alias { get; set; }
        public string AliasLC { get; set; }

        [TrackerMaxLength]
        public string DriverLicence { get; set; }

        public string MobilePhone { get; set; }
        public string OtherPhone { get; set; }

        [TrackerMaxLength]
        public string Email { get; set; }

        /// <summary>
        /// Dob is read and written through a custom System.Text.Json converter instead of the
        /// default DateTime handling.
        /// </summary>
        [System.Text.Json.Serialization.JsonConverter(typeof(JsonConverters.StringToNullableDateTimeConverter))]
        public DateTime? Dob { get; set; }

        public long RaceId { get; set; }
        public string Race { get; set; }

        public long GenderId { get; set; }
        public string Gender { get; set; }

        public bool? Deceased { get; set; }
        public bool? Juvenile { get; set; }
        public bool Active { get; set; }

        public long? PersonTypeId { get; set; }

        public long HistoriesAmount { get; set; }
        public int FormDataAmount { get; set; }
        public int NotesAmount { get; set; }
        public int MediaAmount { get; set; }

        public long RootMediaFolderId { get; set; }

        public string DisplayedName { get; set; }

        public string DefaultAddress { get; set; }

        public string Version { get; set; }

        public string CourtOrderNumber { get; set; }
        public DateTime? CourtOrderDate { get; set; }
        public string Judge { get; set; }

        /// <summary>
        /// ICustomData sees the person-specific form data as the base FormDatumMongo sequence
        /// through IEnumerable covariance.
        /// </summary>
        IEnumerable<FormDatumMongo> ICustomData.FormData => FormData;

        string ICustomData.EntityName => "Person";

        /// <summary>
        /// Unlike a note, a person reports office 0, is never restrictable and has a null owner.
        /// </summary>
        long ICLPEntity.OfficeId => 0;
        ModelType ICLPEntity.ModelType => ModelType.People;

        bool ICLPEntity.CanBeRestricted => false;

        public bool IsForbidden { get; set; }

        public long? OwnerId => null;

        ICLPEntity IClpEntityContainer.Entity => this;
    }
    /// <summary>
    /// HistoryId is the Mongo _id and goes to JSON through ObjectIdConverter, while Item holds the
    /// person snapshot for this entry.
    /// </summary>
    public class PersonHistoryMongo : IHistoryMongo
    {
        [MongoDB.Bson.Serialization.Attributes.BsonId]
        [System.Text.Json.Serialization.JsonConverter(typeof(JsonConverters.ObjectIdConverter))]
        public MongoDB.Bson.ObjectId HistoryId { get; set; }

        [HSTopLevel]
        public DateTime TimeStamp { get; set; }
        [HSTopLevel]
        public long HistoryUserId { get; set; }
        [HSTopLevel]
        public string HistoryUserName { get; set; }
        [HSTopLevel]
        public PersonHistoryType HistoryType { get; set; }
        /// <summary>
        /// BsonExtraElements makes the driver collect stored fields that have no matching property
        /// into this dictionary on read and write them back on save.
        /// </summary>
        [MongoDB.Bson.Serialization.Attributes.BsonExtraElements]
        [HSTopLevel]
        public IDictionary<string, object> AdditionalData { get; set; }

        public long MergedToPersonId { get; set; }

        [HSTopLevel]
        public bool IsImportUpdated { get; set; }

        public PersonViewModel Item { get; set; }

        /// <summary>
        /// Entity is just Item viewed as ICLPEntity, so it is null whenever Item is.
        /// </summary>
        public ICLPEntity Entity => Item;
    }

    /// <summary>
    /// This flattened form of a history entry holds HistoryId as a string and TimeStamp as a
    /// nullable DateTimeOffset, rather than the ObjectId and DateTime of PersonHistoryMongo.
    /// </summary>
    public class PersonHistoryViewModel : PersonViewModel
    {
        public string HistoryId { get; set; }

        public DateTimeOffset? TimeStamp { get; set; }
        public string HistoryUserName { get; set; }
        public long HistoryUserId { get; set; }
    }

    public class PersonViewModelMongoWithAddress
    {
        public PersonViewModel Person { get; set; }
        public AddressPeople Address { get; set; }
    }

    public class PersonViewModelList : PersonViewModel, IFormDataList
    {
        /// <summary>
        /// The parsed form items start as an empty list.
        /// </summary>
        public List<FormItemViewModel> FormDataParsed { get; set; } = new List<FormItemViewModel>();
    }

    public class TagViewModel
    {
        public long tagModelId { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public TagUsedBy TagUsedBy { get; set; }
        public bool Active { get; set; }
    }

    public class TagViewModelComparer : System.Collections.Generic.EqualityComparer<TagViewModel>
    {
        public override bool Equals(TagViewModel x, TagViewModel y)
        {
            // Two tags are equal only when both are non-null and share tagModelId, so two nulls
            // compare unequal.
            return x != null && y != null && x.tagModelId == y.tagModelId;
        }

        public override int GetHashCode(TagViewModel obj)
        {
            // In the default unchecked context the cast keeps the low 32 bits, so id 4294967297
            // hashes to 1 like id 1, and Equals still tells them apart.
            return (int)obj.tagModelId;
        }
    }
}
