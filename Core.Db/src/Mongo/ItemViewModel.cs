/*
 * Full item document covering identity and barcode, description, recovery, current and last
 * location, status, category, custody, primary case, organization numbering, parent and child
 * items, checkout and disposition fields. It also holds lists and counts of cases, media, form
 * data, notes, tags, barcodes, people and tasks. It serves ICLPEntity, ICustomData, ILocationModel
 * and IClpEntityContainer, and maps some interface members to its own fields. SequentialCaseId is
 * a string in code but is stored as a NestedSection built from it. ItemViewModelList adds parsed
 * form data, transaction text and display helpers for lists.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using Core.Db.Helpers;
using System.Text.Json.Serialization;
using Core.Db.JsonConverters;
using Core.Db.Models;

namespace Core.Db.Mongo
{
    public class ItemViewModel : ICustomData, ICLPEntity, ILocationModel, IClpEntityContainer
    {
        static ItemViewModel()
        {
        }

        /// <summary>
        /// These start as empty lists so callers can add to them without a null check. The
        /// constructor does not touch them.
        /// </summary>
        public ICollection<long> PrimaryCaseOfficerIds { get; set; } = new List<long>();
        public ICollection<long> PrimaryCaseOfficerGroupIds { get; set; } = new List<long>();
        public ICollection<long> SharedOrgIds { get; set; } = new List<long>();

        /// <summary>
        /// Related data lists also start empty. Their Amount and Ids counterparts are set
        /// independently of these lists here.
        /// </summary>
        public List<CaseViewModel> CaseModels { get; set; } = new List<CaseViewModel>();
        public List<MediumItemViewModel> Media { get; set; } = new List<MediumItemViewModel>();
        public List<long> MediaIds { get; set; } = new List<long>();
        public List<FormDatumItemMongo> FormData { get; set; } = new List<FormDatumItemMongo>();
        public List<long> Notes { get; set; } = new List<long>();
        public List<TagViewModel> Tags { get; set; } = new List<TagViewModel>();
        public List<BarcodeViewModel> Barcodes { get; set; } = new List<BarcodeViewModel>();
        public List<PersonViewModel> People { get; set; } = new List<PersonViewModel>();
        public List<long> PeopleIds { get; set; } = new List<long>();
        public List<string> PeopleNames { get; set; } = new List<string>();
        public List<Guid> PeopleGuids { get; set; } = new List<Guid>();
        public List<ChildItemViewModel> ChildItems { get; set; } = new List<ChildItemViewModel>();
        public List<long> Tasks { get; set; } = new List<long>();


        /// <summary>
        /// Cases has no initializer, so this constructor is what makes it non-null. CaseModels and
        /// Notes are replaced with fresh empty lists as well.
        /// </summary>
        public ItemViewModel()
        {
            Cases = new List<long>();
            CaseModels = new List<CaseViewModel>();
            Notes = new List<long>();
        }

        /// <summary>
        /// Backing field for the string form. Only the SequentialCaseId setter writes it.
        /// </summary>
        string sequentialCaseId;
        /// <summary>
        /// Not stored in BSON. SequentialCaseIdNested carries the value under the SequentialCaseId
        /// element name instead.
        /// </summary>
        [BsonIgnore]
        public string SequentialCaseId
        {
            get
            {
                return sequentialCaseId;
            }
            set
            {
                // Both forms are set together here, and a null string clears the nested form
                // without calling ToNestedSection. The link runs one way: assigning
                // SequentialCaseIdNested, as BSON reading does, leaves this string untouched.
                sequentialCaseId = value;
                SequentialCaseIdNested = value?.ToNestedSection();
            }
        }

        /// <summary>
        /// Takes the element name SequentialCaseId, so stored documents hold the nested form where
        /// the string would go.
        /// </summary>
        [BsonElement(nameof(SequentialCaseId))]
        public NestedSection SequentialCaseIdNested { get; set; }

        /// <summary>
        /// A single Guid barcode, kept apart from the Barcodes list of typed barcode records.
        /// </summary>
        public Guid Barcode { get; set; }
        [TrackerMaxLength]
        public string Description { get; set; }
        [JsonConverter(typeof(StringToNullableDateTimeConverter))]
        public DateTime? RecoveryDate { get; set; }
        public string RecoveryLocation { get; set; }
        public bool Active { get; set; }
        public long? LocationId { get; set; }
        public string Location { get; set; }
        public string FullLocation { get; set; }
        public bool IsContainerLocation { get; set; }
        public long? LastLocationId { get; set; }
        public string LastLocation { get; set; }
        public long StatusId { get; set; }
        public string Status { get; set; }
        public long CategoryId { get; set; }
        public string Category { get; set; }
        public long CustodyReasonId { get; set; }
        public string CustodyReason { get; set; }
        public long RecoveredById { get; set; }
        public string CheckinNotes { get; set; }
        public string RecoveredBy { get; set; }
        public long SubmittedById { get; set; }
        public string SubmittedBy { get; set; }
        public long? CustodianId { get; set; }
        public string Custodian { get; set; }
        public long CurrentOfficeId { get; set; }
        public string CurrentOfficeName { get; set; }
        /// <summary>
        /// CurrentOrgId and CurrentOrgName are not stored in BSON, so they hold 0 and null after
        /// reading from Mongo until set in code. System.Text.Json ignores BsonIgnore and still
        /// writes them.
        /// </summary>
        [BsonIgnore]
        public long CurrentOrgId { get; set; }
        [BsonIgnore]
        public string CurrentOrgName { get; set; }
        public long PrimaryCaseId { get; set; }
        public string PrimaryCaseNumber { get; set; }
        /// <summary>
        /// Unlike the officer id collections above, these name collections have no initializer and
        /// stay null until set.
        /// </summary>
        public ICollection<string> PrimaryCaseOfficers { get; set; }
        public ICollection<string> PrimaryCaseOfficerGroups { get; set; }
        public long PrimaryCaseOffenseTypeId { get; set; }
        public string PrimaryCaseOffenseType { get; set; }
        public bool IsPrimaryCaseRestricted { get; set; }
        [TrackerMaxLength]
        public string Make { get; set; }
        [TrackerMaxLength]
        public string Model { get; set; }
        [TrackerMaxLength]
        public string SerialNumber { get; set; }
        public long CreatingOrgId { get; set; }
        public DateTime DateCreated { get; set; }
        public long? LoaningOrgId { get; set; }
        public long? IncomingOrgId { get; set; }
        public long SequentialOrgId { get; set; }
        public long? LastHomeOfficeId { get; set; }
        public long? CustodyOrgId { get; set; }
        /// <summary>
        /// Ids of linked cases, held alongside CaseModels, which holds full case records.
        /// </summary>
        public List<long> Cases { get; set; }
        public int MediaAmount { get; set; }
        public long RootMediaFolderId { get; set; }
        public int FormDataAmount { get; set; }
        public int NotesAmount { get; set; }
        public int TagsAmount { get; set; }
        public int BarcodesAmount { get; set; }
        public long Id { get; set; }
        /// <summary>
        /// SqlId is not stored in BSON, unlike Id.
        /// </summary>
        [BsonIgnore]
        public long SqlId { get; set; }
        public double? RecoveryLocationLatitude { get; set; }
        public double? RecoveryLocationLongitude { get; set; }
        public long? ParentItemId { get; set; }
        public string ParentItemDescription { get; set; }
        public long? ParentSequentialOrgId { get; set; }
        public long? ParentCreatingOrgId { get; set; }
        public int ChildItemsAmount { get; set; }
        public int TasksAmount { get; set; }
        public long HistoriesAmount { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// A locked item takes no new child entries.
        /// </summary>
        public bool Locked { get; set; }

        /// <summary>
        /// Copies only the id, description, SequentialOrgId and SequentialCaseId for use in a
        /// parent's ChildItems list.
        /// </summary>
        public ChildItemViewModel AsReference() => new ChildItemViewModel() { Id = this.Id, Description = this.Description, SequentialOrgId = this.SequentialOrgId, SequentialCaseId = this.SequentialCaseId };

        public long? CheckoutReasonId { get; set; }
        public long? CheckoutTakenById { get; set; }
        public long? CheckedOutById { get; set; }
        public DateTimeOffset? CheckoutExpectedReturnDate { get; set; }
        public string CheckoutNotes { get; set; }
        public string CheckoutSignature { get; set; }
        public bool IsNewItemCheckout { get; set; }
        public long DispositionAuthorizationStatusId { get; set; }
        public string DispositionAuthorizationStatus { get; set; }
        public long? DispositionAuthorizationActionId { get; set; }
        public string DispositionAuthorizationAction { get; set; }
        public long? DispositionAuthorizationSecondaryActionId { get; set; }
        public string DispositionAuthorizationSecondaryAction { get; set; }
        /// <summary>
        /// Nullable bool, so an unset approval stays distinct from false.
        /// </summary>
        public bool? IsDispositionAuthorizationApproved { get; set; }
        public DateTime? DisposeAfterDate { get; set; }

        /// <summary>
        /// Exposes the item form data list as the base record type through IEnumerable covariance.
        /// </summary>
        IEnumerable<FormDatumMongo> ICustomData.FormData => FormData;
        string ICustomData.EntityName => "Item";

        /// <summary>
        /// As an ICLPEntity the item's office is its current office, its model type is Items and it
        /// can be restricted.
        /// </summary>
        long ICLPEntity.OfficeId => CurrentOfficeId;
        ModelType ICLPEntity.ModelType => ModelType.Items;
        bool ICLPEntity.CanBeRestricted => true;
        public bool IsForbidden { get; set; }
        /// <summary>
        /// The item's owner is the user who submitted it.
        /// </summary>
        public long? OwnerId => SubmittedById;

        /// <summary>
        /// The container's entity is the item itself.
        /// </summary>
        ICLPEntity IClpEntityContainer.Entity => this;
    }

    /// <summary>
    /// List-view form of an item. It adds parsed form fields, checkout and disposal text, a
    /// witness, display helpers and the secondary disposition actions.
    /// </summary>
    public class ItemViewModelList: ItemViewModel, IFormDataList, IItemVMTransactionsInfo
    {
        public List<FormItemViewModel> FormDataParsed { get; set; } = new List<FormItemViewModel>();

        public string CheckoutReason { get; set; }
        public DateTime? CheckoutDate { get; set; }
        public string CheckoutTo { get; set; }

        public string DisposalMethod { get; set; }
        public DateTime? DisposalDate { get; set; }
        public DateTime? DisposalActualDisposedDate { get; set; }
        public string DisposedBy { get; set; }
        public string DisposalUser { get; set; }
        public string DisposalNotes { get; set; }

        public string Witness { get; set; }

        /// <summary>
        /// The description cut to 21 characters (18 plus "..."), as in the mini item lists.
        /// </summary>
        public string ShortDescription => Description != null && Description.Length > 21 ? Description.Substring(0, 18) + "..." : Description;

        /// <summary>
        /// Joins the description, " - orgNumber " and the sequential org id. For example, Phone
        /// with id 42 gives "Phone - orgNumber 42", and a null description leaves the text starting
        /// with " - orgNumber".
        /// </summary>
        public string FullDescriptionWithSequentialOrgId() => $"{Description} - orgNumber {SequentialOrgId}";

        /// <summary>
        /// Asks to confirm a scan of a checked-out item; the caller fills in _ITEM_ and _CONTAINER_
        /// (a restricted item is not named).
        /// </summary>
        public string GenerateConfirmationMessage() => $"{(IsForbidden ? "This item" : "_ITEM_")} is checked out from _CONTAINER_. Do you want to continue?";

        /// <summary>
        /// Not stored in BSON. System.Text.Json writes it under this lower-case name unless a
        /// naming policy changes it.
        /// </summary>
        [BsonIgnore]
        public List<Core.Db.Models.DispositionAuthorizationSecondaryAction> dispositionAuthorizationSecondaryActions { get; set; }
    }
}
