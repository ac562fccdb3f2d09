/*
 * Shapes one item as a document for Elasticsearch through the NEST client, flattening related
 * records into ids, names and counts beside the item's own fields. Most text fields come with a
 * paired LC string field, and most related lists come with an int Amount field. Nothing in the
 * class fills or checks those pairs, so whatever maps an item into it must set both halves or
 * searches on one will not match the other.
 */
using System.Collections.Generic;
using Core.Db.Mongo;
using Nest;
using System;
using Core.Db.Models;

namespace Core.Db.ElasticSearch
{
    /// <summary>
    /// Implements ILocationModel, so an instance can be passed wherever that interface is expected.
    /// </summary>
    public class ItemViewModelES: ILocationModel
    {
        public string SequentialCaseId { get; set; }
        public Guid Barcode { get; set; }
        public string Description { get; set; }
        public string DescriptionLC { get; set; }
        public DateTime? RecoveryDate { get; set; }
        public string RecoveryLocation { get; set; }
        public string RecoveryLocationLC { get; set; }
        public bool Active { get; set; }

        /// <summary>
        /// Nullable, so an item may carry no location at all; Location and LocationLC are separate
        /// strings and are not derived from this id.
        /// </summary>
        public long? LocationId { get; set; }
        public string Location { get; set; }
        public string LocationLC { get; set; }

        public long? LastLocationId { get; set; }
        public string LastLocation { get; set; }
        public long StatusId { get; set; }
        public string Status { get; set; }
        public long CategoryId { get; set; }
        public string Category { get; set; }
        public long CustodyReasonId { get; set; }
        public string CustodyReason { get; set; }
        public long RecoveredById { get; set; }
        public string RecoveredBy { get; set; }
        public string RecoveredByLC { get; set; }
        public long SubmittedById { get; set; }
        public string SubmittedBy { get; set; }
        public string SubmittedByLC { get; set; }
        public long? CustodianId { get; set; }
        public string Custodian { get; set; }
        public string CustodianLC { get; set; }
        public long CurrentOfficeId { get; set; }
        public string CurrentOfficeName { get; set; }
        public string CurrentOfficeNameLC { get; set; }
        /// <summary>
        /// Starts as an empty list, as do the other list properties here except PrimaryCaseOfficers
        /// and PrimaryCaseOfficerGroups, which stay null until set; code reading those two must
        /// allow for null.
        /// </summary>
        public ICollection<long> SharedOrgIds { get; set; } = new List<long>();
        public long PrimaryCaseId { get; set; }
        public string PrimaryCaseNumber { get; set; }
        public string PrimaryCaseNumberLC { get; set; }
        public ICollection<string> PrimaryCaseOfficers { get; set; }
        public ICollection<string> PrimaryCaseOfficerGroups { get; set; }
        public bool IsPrimaryCaseRestricted { get; set; }
        public string Make { get; set; }
        public string MakeLC{ get; set; }
        public string Model { get; set; }
        public string ModelLC { get; set; }
        public string SerialNumber { get; set; }
        public string SerialNumberLC { get; set; }
        public List<long> Cases { get; set; } = new List<long>();
        public List<long> Media { get; set; } = new List<long>();

        /// <summary>
        /// The NEST Nested attribute maps this list as an Elasticsearch nested field, so each
        /// element is indexed as its own hidden document and a nested query can require conditions
        /// to hold within one element instead of across the flattened list; Tags, Barcodes and
        /// ChildItems are mapped the same way.
        /// </summary>
        [Nested]
        public List<FormDataES>  FormData { get; set; } = new List<FormDataES>();

        public List<long> Notes { get; set; } = new List<long>();
        [Nested]
        public List<TagViewModel>  Tags{ get; set; } = new List<TagViewModel>();
        [Nested]
        public List<BarcodeViewModel> Barcodes { get; set; } = new List<BarcodeViewModel>();
        public List<long> PeopleIds { get; set; } = new List<long>();
        public long CreatingOrgId { get; set; }
        public DateTime DateCreated { get; set; }
        public long? LoaningOrgId { get; set; }
        public long? IncomingOrgId { get; set; }
        public long SequentialOrgId { get; set; }
        public long? LastHomeOfficeId { get; set; }
        public long Id { get; set; }
        public long? ParentItemId { get; set; }
        public string ParentItemDescription { get; set; }
        public long? ParentSequentialOrgId { get; set; }
        public long? ParentCreatingOrgId { get; set; }
        /// <summary>
        /// A count kept apart from ChildItems; nothing here updates it when that list changes, as
        /// with MediaAmount, NotesAmount and the other Amount fields against their lists.
        /// </summary>
        public int ChildItemsAmount { get; set; }
        [Nested]
        public List<ChildItemViewModel> ChildItems { get; set; } = new List<ChildItemViewModel>();
        public long? CustodyOrgId { get; set; }
        public int MediaAmount { get; set; }
        public long RootMediaFolderId { get; set; }
        public int FormDataAmount { get; set; }
        public int NotesAmount { get; set; }
        public int TagsAmount { get; set; }
        public int BarcodesAmount { get; set; }

        public long DispositionAuthorizationStatusId { get; set; }
        public long? DispositionAuthorizationActionId { get; set; }
        public long? DispositionAuthorizationSecondaryActionId { get; set; }
        public bool? IsDispositionAuthorizationApproved { get; set; }
        public DateTime? DisposeAfterDate { get; set; }
        public string FullLocation { get; set; }
    }
}
