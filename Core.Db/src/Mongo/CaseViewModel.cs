/*
 * Full case document holding offense details, office and organization, creator, dates, and the
 * lists and counts of items, media, form data, notes and tags. It serves ICLPEntity, ICustomData,
 * ICaseMinified and IClpEntityContainer, and some of those members are explicit implementations
 * mapped to its own fields. Three subclasses extend it for list views: CaseViewModelList adds
 * parsed form data, and the item and person variants add a shared item id or the person's type and
 * case notes.
 */
using Core.Db.Helpers;
using Core.Db.JsonConverters;
using Core.Db.Models;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Core.Db.Mongo
{
    public class CaseViewModel : ICustomData, ICLPEntity, ICaseMinified, IClpEntityContainer
    {
        static CaseViewModel()
        {
        }

        public CaseViewModel()
        {
            Items = new List<long>();
        }

        public long Id { get; set; }
        public string CaseNumber { get; set; }
        public ICollection<long> CaseOfficerIds { get; set; }
        public ICollection<string> CaseOfficers { get; set; }
        public ICollection<long> CaseOfficerGroupIds { get; set; }
        public ICollection<string> CaseOfficerGroups { get; set; }
        public long OffenseTypeId { get; set; }
        public string OffenseType { get; set; }
        [TrackerMaxLength]
        public string OffenseDescription { get; set; }
        [TrackerMaxLength]
        public string OffenseLocation { get; set; }
        [JsonConverter(typeof(StringToNullableDateTimeConverter))]
        public DateTime? OffenseDate { get; set; }
        public DateTime? FollowUpDate { get; set; }
        public bool Active { get; set; }
        public long OfficeId { get; set; }
        public string OfficeName { get; set; }
        public long CreatorId { get; set; }
        public string Creator { get; set; }
        public DateTime CreatedDate { get; set; }
        public long OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        [JsonConverter(typeof(NumberToStringConverter))]
        public string NextItemId { get; set; }
        /// <summary>
        /// These lists start empty rather than null. LinkedCases and the officer collections have
        /// no initializer and stay null until set.
        /// </summary>
        public List<long> Items { get; set; } = new List<long>();
        public List<MediumItemViewModel> Media { get; set; } = new List<MediumItemViewModel>();
        /// <summary>
        /// The Amount counts are plain fields and are set independently of the lists in this class.
        /// </summary>
        public int MediaAmount { get; set; }
        public long RootMediaFolderId { get; set; }
        public List<FormDatumCaseMongo> FormData { get; set; } = new List<FormDatumCaseMongo>();
        public int FormDataAmount { get; set; }
        public List<long> Notes { get; set; } = new List<long>();
        public int NotesAmount { get; set; }
        public int ItemsNotesAmount { get; set; }
        public int TagsAmount { get; set; }
        public List<TagViewModel> Tags { get; set; } = new List<TagViewModel>();
        public ICollection<long> LinkedCases { get; set; }
        public int PeopleAmount { get; set; }
        public int TasksAmount { get; set; }
        public long HistoriesAmount { get; set; }
        public DateTime? ClosedDate { get; set; }
        public DateTime? ReviewDate { get; set; }
        private string reviewDateNotes;
        [TrackerMaxLength]
        public string ReviewDateNotes
        {
            // Never returns null: a null or unset backing field reads as an empty string, while
            // the setter stores null unchanged.
            get
            {
                return reviewDateNotes ?? string.Empty;
            }
            set
            {
                reviewDateNotes = value;
            }
        }
        public bool IsRestricted { get; set; }
        public int PermissionAmount { get; set; }

        /// <summary>
        /// As an ICLPEntity a case reports the Cases model type and can be restricted. The public
        /// OfficeId satisfies the interface's OfficeId implicitly.
        /// </summary>
        ModelType ICLPEntity.ModelType => ModelType.Cases;
        bool ICLPEntity.CanBeRestricted => true;
        public bool IsForbidden { get; set; }
        /// <summary>
        /// A case's owner is its creator, so OwnerId is never null here despite its nullable type.
        /// </summary>
        public long? OwnerId => CreatorId;
        public string Version { get; set; }

        /// <summary>
        /// Exposes the case-specific form data list as the base record type, which IEnumerable
        /// covariance allows without copying.
        /// </summary>
        IEnumerable<FormDatumMongo> ICustomData.FormData => FormData;
        string ICustomData.EntityName => "Case";

        /// <summary>
        /// The container's entity is the case itself.
        /// </summary>
        ICLPEntity IClpEntityContainer.Entity => this;
    }

    public class ItemCaseViewModelList : CaseViewModelList
    {
        public long? SharedItemId { get; set; }
    }

    public class PersonCaseViewModelList : CaseViewModelList
    {
        public PersonType PersonType { get; set; }
        public string CaseNotes { get; set; }
    }

    public class CaseViewModelList : CaseViewModel, IFormDataList
    {
        public List<FormItemViewModel> FormDataParsed { get; set; } = new List<FormItemViewModel>();
    }
}
