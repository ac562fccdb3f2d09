/*
 * Builds an ItemViewModel from one item's BsonDocument by reading fields directly, resolving ids
 * to display names through IDataCache, and, for full results, pulling in people, barcodes, child
 * items, form data, tags and a history count. Convert is the single entry point; the private
 * helpers forward to the cache, and LazyInitPeople gathers every person id the document names and
 * hands them to the cache before the person-name lookups that follow it in the same call. The
 * condenseResults flag splits the work: when true, only the base fields, cached names and primary
 * case number are filled; when false, everything is. Each section is bracketed by StartStopwatch
 * and StopStopwatch with a label, and these share the single _stopWatch field.
 */
using AutoMapper;
using Core.Db;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Helpers;
using Core.Helpers.Mongo;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using static Core.Db.Helpers.StringToNestedSectionExtention;

namespace Core.Helpers.Automapper
{
    /// <summary>
    /// Stateful between calls only through _stopWatch, which each StartStopwatch replaces, so one
    /// instance timing two Convert calls at once would have them overwrite each other's stopwatch.
    /// </summary>
    public class ItemViewModelConverterBase
    {
        private readonly AutoMapper.IMapper _mapper;
        private readonly IMongoPersonHandler _mongoPersonHandler;
        private readonly IDataCache _dataCache;
        private readonly IItemHistoryHelper _itemHistoryhelper;
        /// <summary>
        /// Protected so derived converters can open their own TrackerContext through it.
        /// </summary>
        protected readonly Func<TrackerContext> _dbFactory;
        /// <summary>
        /// Replaced on each StartStopwatch with a freshly started Stopwatch; null until the first
        /// call.
        /// </summary>
        private Stopwatch _stopWatch;

        public ItemViewModelConverterBase(IMapper mapper,
            IDataCache dataCache,
            IMongoPersonHandler personHelper,
            IItemHistoryHelper itemHistoryhelper,
            Func<TrackerContext> dbFactory)
        {
            _mapper = mapper;
            _mongoPersonHandler = personHelper;
            _dataCache = dataCache;
            _itemHistoryhelper = itemHistoryhelper;
            _dbFactory = dbFactory;
        }

        #region Cached Objects Helpers
        /// <summary>
        /// One-line forwards to IDataCache. Location and user lookups are scoped by an organization
        /// id as well as the entity id; the rest take the id alone. Callers in Convert treat a null
        /// name as "leave the view's existing value untouched" rather than clearing it.
        /// </summary>
        private LocationCache GetLocation(long id, long orgId)
        {
            return _dataCache.GetLocation(id, orgId);
        }

        private Office GetOfficeWithOrg(long id)
        {
            return _dataCache.GetOfficeWithOrg(id);
        }

        private string GetOffice(long id)
        {
            return _dataCache.GetOfficeName(id);
        }

        private string GetStatus(long id)
        {
            return _dataCache.GetStatus(id);
        }

        private string GetCategory(long id)
        {
            return _dataCache.GetCategory(id);
        }

        private string GetCustodyReason(long id)
        {
            return _dataCache.GetCustodyReason(id);
        }

        private string GetUser(long id, long orgId)
        {
            return _dataCache.GetUser(id, orgId);
        }

        private string GetDispositionAuthorizationStatus(long id)
        {
            return _dataCache.GetDispositionAuthStatus(id);
        }

        private string GetDispositionAuthorizationAction(long id)
        {
            return _dataCache.GetDispositionAuthAction(id);
        }

        private string GetDispositionAuthorizationSecondaryAction(long id)
        {
            return _dataCache.GetDispositionAuthSecondaryAction(id);
        }
        #endregion

        /// <summary>
        /// Fills itemView in place, creating one when null, and returns it. A passed-in instance
        /// keeps any value Convert does not assign, so optional fields that are missing or null in
        /// the document keep whatever was there before. Keys read with GetValue(name) and no
        /// default are required: the MongoDB driver throws KeyNotFoundException when they are
        /// absent, and As* accessors throw InvalidCastException on a wrong BSON type.
        /// </summary>
        public ItemViewModel Convert(BsonDocument source, bool condenseResults, ItemViewModel itemView = null)
        {

            #region Direct mapping

            //this section is the same between narrowed and full
            StartStopwatch();
            if (itemView == null) itemView = new ItemViewModel();
            itemView.Id = source.GetValue("_id").AsInt64;
            itemView.Barcode = source.GetValue("Barcode").AsGuid;
            itemView.Description = source.GetValue("Description", BsonNull.Value).ToNullString();
            itemView.CurrentOfficeId = source.GetValue("CurrentOfficeId").AsInt64;
            itemView.CreatingOrgId = source.GetValue("CreatingOrgId").AsInt64;
            // The single value is written out as JSON text and read back by BsonSerializer as a
            // DateTime; a missing DateCreated key throws before that.
            itemView.DateCreated = BsonSerializer.Deserialize<DateTime>(source.GetValue("DateCreated").ToJson());
            itemView.SequentialOrgId = source.GetValue("SequentialOrgId").AsInt64;
            itemView.Active = source.GetValue("Active").AsBoolean;
            itemView.LocationId = source.GetValue("LocationId").AsNullableInt64;
            itemView.PrimaryCaseId = source.GetValue("PrimaryCaseId").AsInt64;
            var seqCaseIdBson = source.GetValue("SequentialCaseId");
            // A null NestedSection becomes an empty string, so SequentialCaseId is never null
            // after this step.
            NestedSection? seqCaseIdFromBson = seqCaseIdBson.ToNestedSection();
            itemView.SequentialCaseId = seqCaseIdFromBson?.ToString() ?? string.Empty;
            // CustodyOrgId is set only when the key exists and is not BSON null; it must be
            // assigned before the cached-stuff section, because the organization used for location
            // lookups below is chosen from it.
            if (source.TryGetValue("CustodyOrgId", out BsonValue custOrgId) && custOrgId != BsonNull.Value)
            {
                itemView.CustodyOrgId = custOrgId.AsNullableInt64;
            }
            StopStopwatch("1.0.1");
            #endregion

            #region Getting cached stuff
            StartStopwatch();
            // Example: CustodyOrgId 7 and CreatingOrgId 3 give an effective org of 7; with no
            // CustodyOrgId it is 3. IsContainerLocation is false whenever the cache returns no
            // location.
            if (itemView.LocationId.HasValue)
            {
                // I am not changing this effective_oid yet only because the loadContents() route does not actually filter against orgId at this time
                // (and I don't want to introduce multiple changes about reporting of organization at the same time I'm trying to
                // do Load Contents improvements)
                long effective_oid = itemView.CustodyOrgId.HasValue ? itemView.CustodyOrgId.Value : itemView.CreatingOrgId;
                var location = this.GetLocation(itemView.LocationId.Value, effective_oid);
                var currentLocation = location?.Name;
                if (currentLocation != null)
                {
                    itemView.Location = currentLocation;
                }
                itemView.IsContainerLocation = location != null && location.IsContainer;
            }
            StopStopwatch("1.1");

            StartStopwatch();
            // LastLocationId is stored even for condensed results, but its name is only resolved
            // for the full view, so condensed views carry the id without LastLocation.
            source.TryGetValue("LastLocationId", out BsonValue lastLocationId);
            if (lastLocationId != null && lastLocationId != BsonNull.Value)
            {
                itemView.LastLocationId = lastLocationId.AsNullableInt64;
                if (!condenseResults)
                {
                    // I am not changing this effective_oid yet only because the loadContents() route does not actually filter against orgId at this time
                    // (and I don't want to introduce multiple changes about reporting of organization at the same time I'm trying to
                    // do Load Contents improvements)
                    long effective_oid = itemView.CustodyOrgId.HasValue ? itemView.CustodyOrgId.Value : itemView.CreatingOrgId;
                    var location = this.GetLocation(itemView.LastLocationId.Value, effective_oid);
                    var lastLocation = location?.Name;
                    if (lastLocation != null)
                    {
                        itemView.LastLocation = lastLocation;
                    }
                }
            }
            StopStopwatch("1.2");


            StartStopwatch();
            // StatusId is required and must be stored as Int64; a null from the status cache
            // leaves Status as it was.
            itemView.StatusId = source.GetValue("StatusId").AsInt64;
            string? currentStatus = GetStatus(itemView.StatusId);
            if (currentStatus != null)
            {
                itemView.Status = currentStatus;
            }

            source.TryGetValue("DispositionAuthorizationStatusId", out BsonValue dispAuthStatus);
            if (dispAuthStatus != null && dispAuthStatus != BsonNull.Value)
            {
                // Accepts either integer width. Example: an Int32 of 5 gives 5, an Int64 of 5
                // gives 5, and any other BSON type such as a double gives 0, which is then looked
                // up like any other id.
                itemView.DispositionAuthorizationStatusId = dispAuthStatus.BsonType == BsonType.Int32
                    ? dispAuthStatus.AsInt32
                    : dispAuthStatus.BsonType == BsonType.Int64
                        ? dispAuthStatus.AsInt64
                        : 0;
                string? foundDispAuthStatus = this.GetDispositionAuthorizationStatus(itemView.DispositionAuthorizationStatusId);
                if (foundDispAuthStatus != null)
                {
                    itemView.DispositionAuthorizationStatus = foundDispAuthStatus;
                }
            }

            // Unlike the status id above, the action ids use AsInt64 only, so an Int32 stored here
            // throws InvalidCastException.
            if (source.TryGetValue("DispositionAuthorizationActionId", out BsonValue dispAuthActionDispAuthStatus))
            {
                if (dispAuthActionDispAuthStatus != BsonNull.Value)
                {
                    itemView.DispositionAuthorizationActionId = dispAuthActionDispAuthStatus.AsInt64;
                    var foundDispositionAuthorizationAction = this.GetDispositionAuthorizationAction(dispAuthActionDispAuthStatus.AsInt64);
                    if (foundDispositionAuthorizationAction != null)
                    {
                        itemView.DispositionAuthorizationAction = foundDispositionAuthorizationAction;
                    }
                }
            }

            if (source.TryGetValue("DispositionAuthorizationSecondaryActionId", out BsonValue dispAuthSecondaryActionDispAuthStatus))
            {
                if (dispAuthSecondaryActionDispAuthStatus != BsonNull.Value)
                {
                    itemView.DispositionAuthorizationSecondaryActionId = dispAuthSecondaryActionDispAuthStatus.AsInt64;
                    var foundDispositionAuthorizationSecondaryAction = this.GetDispositionAuthorizationSecondaryAction(dispAuthSecondaryActionDispAuthStatus.AsInt64);
                    if (foundDispositionAuthorizationSecondaryAction != null)
                    {
                        itemView.DispositionAuthorizationSecondaryAction = foundDispositionAuthorizationSecondaryAction;
                    }
                }
            }

            if (source.TryGetValue("IsDispositionAuthorizationApproved", out BsonValue isDispAuthApproved))
            {
                if (isDispAuthApproved != BsonNull.Value)
                {
                    itemView.IsDispositionAuthorizationApproved = isDispAuthApproved.AsBoolean;
                }
            }

            // A present-but-null DisposeAfterDate sets the property to null; an absent key leaves
            // it unchanged.
            if (source.TryGetValue("DisposeAfterDate", out BsonValue disposeAfterDate))
            {
                itemView.DisposeAfterDate = disposeAfterDate != BsonNull.Value ? BsonSerializer.Deserialize<DateTime>(disposeAfterDate.ToJson()) : null;
            }
            StopStopwatch("1.3");

            StartStopwatch();
            itemView.CategoryId = source.GetValue("CategoryId").AsInt64;
            string? currentCategory = GetCategory(itemView.CategoryId);
            if (currentCategory != null)
            {
                itemView.Category = currentCategory;
            }
            StopStopwatch("2");
            #endregion

            #region Lightly mapped things
            StartStopwatch();
            // Everything in this block runs only for full results; condensed views leave these
            // properties at their existing values.
            if (!condenseResults)
            {
                // Must run before the GetMongoPersonName calls below so those lookups find the ids
                // it hands to the cache.
                LazyInitPeople(source);
                if (source.TryGetValue("RecoveryDate", out BsonValue recovery))
                {
                    itemView.RecoveryDate = recovery != BsonNull.Value ? BsonSerializer.Deserialize<DateTime>(recovery.ToJson()) : null;
                }
                itemView.RecoveryLocation = source.GetValue("RecoveryLocation", BsonNull.Value).ToNullString();
                StopStopwatch("1.0.2");
                StartStopwatch();
                if (source.TryGetValue("RecoveredById", out BsonValue recoveredById) && recoveredById != BsonNull.Value)
                {
                    itemView.RecoveredById = recoveredById.AsInt64; // we no longer get RecoveredBy in narrowed view anyway, so let's get id
                }
                // Requires the cache to return an office with a loaded Organization; a null office
                // or organization throws NullReferenceException on the next lines.
                Office currentOffice = this.GetOfficeWithOrg(itemView.CurrentOfficeId);
                itemView.CurrentOfficeName = currentOffice.Name;
                itemView.CurrentOrgId = currentOffice.OrganizationId;
                itemView.CurrentOrgName = currentOffice.Organization.Name;
                itemView.Make = source.GetValue("Make", BsonNull.Value).ToNullString();
                itemView.Model = source.GetValue("Model", BsonNull.Value).ToNullString();
                itemView.SerialNumber = source.GetValue("SerialNumber", BsonNull.Value).ToNullString();
                if (source.TryGetValue("CustodyReasonId", out BsonValue custReasonIdBsonValue) && custReasonIdBsonValue != BsonNull.Value)
                {
                    itemView.CustodyReasonId = custReasonIdBsonValue.AsInt64;
                }

                // Called even when the document has no CustodyReasonId, in which case the lookup
                // uses whatever value itemView already holds.
                string? currentCustodyReason = GetCustodyReason(itemView.CustodyReasonId);
                if (currentCustodyReason != null)
                {
                    itemView.CustodyReason = currentCustodyReason;
                }
                // The name from the person cache wins; only a blank result falls back to the
                // RecoveredBy text stored on the document, and a missing or null stored value ends
                // as an empty string.
                itemView.RecoveredBy = GetMongoPersonName(itemView.RecoveredById);
                if (string.IsNullOrWhiteSpace(itemView.RecoveredBy))
                {
                    itemView.RecoveredBy = source.GetValueDefaultIfNull("RecoveredBy", string.Empty)?.AsString ?? string.Empty;
                }
                // CustodianId is a required key, though its value may be null; the custodian name
                // follows the same cache-then-stored-text fallback as RecoveredBy.
                itemView.CustodianId = source.GetValue("CustodianId").AsNullableInt64;
                if (itemView.CustodianId.HasValue)
                {
                    itemView.Custodian = GetMongoPersonName(itemView.CustodianId.Value);
                    if (string.IsNullOrWhiteSpace(itemView.Custodian))
                    {
                        itemView.Custodian = source.GetValueDefaultIfNull("Custodian", string.Empty)?.AsString ?? string.Empty;
                    }
                }
                if (source.TryGetValue("SharedOrgIds", out BsonValue sharedOrgIds) && sharedOrgIds != BsonNull.Value)
                {
                    itemView.SharedOrgIds = sharedOrgIds.AsBsonArray.Select(i => i.AsInt64).ToList();
                }
                // SubmittedBy is resolved against CreatingOrgId, not the custody org, and stays
                // unchanged when the user cache returns null.
                itemView.SubmittedById = source.GetValue("SubmittedById").AsInt64;
                string? submitter = this.GetUser(itemView.SubmittedById, itemView.CreatingOrgId);
                if (submitter != null)
                {
                    itemView.SubmittedBy = submitter;
                }
                // ParentItemId, ParentItemDescription and ParentSequentialOrgId are required keys
                // that may hold null; ParentCreatingOrgId may be absent and then reads as BSON
                // null, giving a null id.
                itemView.ParentItemId = source.GetValue("ParentItemId").AsNullableInt64;
                itemView.ParentItemDescription = source.GetValue("ParentItemDescription").ToNullString();
                itemView.ParentSequentialOrgId = source.GetValue("ParentSequentialOrgId").AsNullableInt64;
                itemView.ParentCreatingOrgId = source.GetValue("ParentCreatingOrgId", BsonNull.Value).AsNullableInt64;


                // MediaAmount and MediaIds are set together only when MediaAmount exists and Media
                // is not null; the Media key must exist whenever MediaAmount does, since it is
                // read without a default.
                if (source.TryGetValue("MediaAmount", out BsonValue fieldValue))
                {
                    if (source.GetValue("Media") != BsonNull.Value)
                    {
                        itemView.MediaAmount = fieldValue.AsInt32;
                        itemView.MediaIds = source.GetValue("Media")
                                                   .AsBsonArray
                                                   .Select(i => i.AsInt64)
                                                   .ToList();
                    }
                }
                // FormDataAmount is always copied when present, but the array is only mapped when
                // the count is above zero and FormData is a non-null value, so an amount of 0
                // leaves FormData untouched.
                if (source.TryGetValue("FormDataAmount", out fieldValue))
                {
                    itemView.FormDataAmount = fieldValue.AsInt32;
                    if (itemView.FormDataAmount > 0
                        && source.TryGetValue("FormData", out BsonValue formData)
                        && !formData.IsBsonNull)
                    {
                        itemView.FormData = formData.AsBsonArray.Select(i =>
                        {
                            // Each element is mapped by AutoMapper and then stamped with the
                            // parent item's id, since the array elements themselves are not given
                            // it here.
                            var response = _mapper.Map<FormDatumItemMongo>(i);
                            response.EntityId = itemView.Id;
                            return response;
                        }).ToList();
                    }
                }
                // Missing or null counts default to 0 through GetValueDefaultIfNull.
                itemView.BarcodesAmount = source.GetValueDefaultIfNull("BarcodesAmount", 0).AsInt32;
                itemView.TagsAmount = source.GetValueDefaultIfNull("TagsAmount", 0).AsInt32;
                if (source.TryGetValue("NotesAmount", out fieldValue) && !fieldValue.IsBsonUndefined)
                {
                    itemView.NotesAmount = fieldValue.AsInt32;
                }
                if (source.TryGetValue("LastHomeOfficeId", out fieldValue) && !fieldValue.IsBsonUndefined && !fieldValue.IsBsonNull)
                {
                    itemView.LastHomeOfficeId = fieldValue.AsInt64;
                }
                if (source.TryGetValue("Notes", out fieldValue) && !fieldValue.IsBsonUndefined)
                {
                    itemView.Notes = fieldValue.AsBsonArray.Select(n => n.AsInt64).ToList();
                }
                if (source.TryGetValue("ChildItemsAmount", out fieldValue) && !fieldValue.IsBsonUndefined)
                {
                    itemView.ChildItemsAmount = fieldValue.AsInt32;
                }
                if (source.TryGetValue("TasksAmount", out fieldValue) && !fieldValue.IsBsonUndefined)
                {
                    itemView.TasksAmount = fieldValue.AsInt32;
                }

                // BsonTypeMapper.MapToDotNetValue turns BSON null into a .NET null, so a missing
                // or null Barcodes field leaves Barcodes as a new empty list rather than null.
                // Each element is cast to BsonDocument, so a non-document entry throws
                // InvalidCastException.
                var barcodesArr = BsonTypeMapper.MapToDotNetValue(source.GetValue("Barcodes", BsonNull.Value)) != null
                                    ? source.GetValue("Barcodes").AsBsonArray.ToList()
                                    : null;
                itemView.Barcodes = new List<BarcodeViewModel>();
                if (barcodesArr != null)
                {
                    foreach (BsonDocument barcode in barcodesArr)
                    {
                        var barcodeViewModel = _mapper.Map<BsonDocument, BarcodeViewModel>(barcode);
                        itemView.Barcodes.Add(barcodeViewModel);
                    }
                }
                // ChildItems is read with no default, so the key is required; a null value gives
                // an empty list.
                var childItemArr = BsonTypeMapper.MapToDotNetValue(source.GetValue("ChildItems")) != null
                                    ? source.GetValue("ChildItems").AsBsonArray.ToList()
                                    : null;
                itemView.ChildItems = new List<ChildItemViewModel>();
                if (childItemArr != null)
                {
                    foreach (BsonDocument childItem in childItemArr)
                    {
                        var childItemView = _mapper.Map<BsonDocument, ChildItemViewModel>(childItem);
                        itemView.ChildItems.Add(childItemView);
                    }
                }
                itemView.Tags = source.GetTagViewModels(_mapper);
                // PeopleIds may be missing or null and then becomes an empty list, which skips the
                // person lookup and sets PeopleNames to an empty list too.
                var peopleIdsArr = source.Contains("PeopleIds") ? BsonTypeMapper.MapToDotNetValue(source.GetValue("PeopleIds")) : null;
                itemView.PeopleIds = peopleIdsArr != null
                                        ? source.GetValue("PeopleIds")
                                                .AsBsonArray
                                                .Select(i => i.AsInt64)
                                                .ToList()
                                        : new List<long>();
                if (itemView.PeopleIds is not null && itemView.PeopleIds.Count > 0)
                {
                    // People found through the handler take priority over names stored on the
                    // document; the stored PeopleNames array is used only when the handler returns
                    // null or no people.
                    var people = _mongoPersonHandler.GetMongoPeople(itemView.PeopleIds.ToArray());
                    if (people != null && people.Any())
                    {
                        // Business name first, then personal name, then empty. Example:
                        // BusinessName "" and Name "Ann" gives "Ann"; both empty gives "". Names
                        // and Guids come from the same sequence, so their positions line up with
                        // each other.
                        itemView.PeopleNames = people.Select(p => (
                                                string.IsNullOrEmpty(p.BusinessName) ? !string.IsNullOrEmpty(p.Name) ? p.Name : ""
                                                : p.BusinessName
                                                ))
                                        .ToList();
                        itemView.PeopleGuids = people.Select(p => p.Guid)
                                        .ToList();
                    }
                    else if (source.TryGetValue("PeopleNames", out fieldValue))
                    {
                        var peopleNamesArr = BsonTypeMapper.MapToDotNetValue(source.GetValue("PeopleNames"));
                        itemView.PeopleNames = peopleNamesArr != null
                                        ? source.GetValue("PeopleNames")
                                                .AsBsonArray
                                                .Select(i => i.AsString)
                                                .ToList()
                                        : new List<string>();
                    }
                    else
                    {
                        itemView.PeopleNames = new List<string>();
                    }
                }
                else
                {
                    itemView.PeopleNames = new List<string>();
                }
                // An absent Tasks key leaves Tasks unchanged, while a present null sets it to null
                // rather than an empty list.
                if (source.TryGetValue("Tasks", out fieldValue))
                {
                    var taskArr = BsonTypeMapper.MapToDotNetValue(source.GetValue("Tasks")) != null
                                    ? source.GetValue("Tasks").AsBsonArray
                                    : null;
                    itemView.Tasks = taskArr != null
                                    ? source.GetValue("Tasks")
                                            .AsBsonArray
                                            .Select(i => i.AsInt64)
                                            .ToList()
                                    : null;
                }
                if (source.TryGetValue("RootMediaFolderId", out BsonValue rootMediaFolderId))
                {
                    // A present-but-null RootMediaFolderId maps to 0; an absent key leaves the
                    // property unchanged.
                    itemView.RootMediaFolderId = rootMediaFolderId == BsonNull.Value ? 0 : rootMediaFolderId.AsInt64;
                }

                // Cases is a required key; a null value yields an empty list, so Cases is never
                // null after this.
                var caseArr = BsonTypeMapper.MapToDotNetValue(source.GetValue("Cases")) != null
                                    ? source.GetValue("Cases").AsBsonArray
                                    : null;
                itemView.Cases = caseArr != null
                                    ? source.GetValue("Cases")
                                            .AsBsonArray
                                            .Select(i => i.AsInt64)
                                            .ToList()
                                    : new List<long>();
                // Blocks the calling thread until the asynchronous history count completes; this
                // is the only non-cache lookup in the method.
                itemView.HistoriesAmount = _itemHistoryhelper.GetItemHistoryCount(itemView.Id).GetAwaiter().GetResult();
                StopStopwatch("7");

                // Version must be a BSON string when present and non-null.
                if (source.Contains("Version") && !source["Version"].IsBsonNull) itemView.Version = source["Version"].AsString;
            }
            StopStopwatch("4");
            #endregion

            #region Mapping involving joining with some Postgres tables
            StartStopwatch();
            // Runs for both condensed and full results, and requires the cache to return a
            // non-null case, since CaseNumber is read from it without a check.
            CaseCacheViewModel primaryCase = GetPrimaryCase(itemView.PrimaryCaseId);
            itemView.PrimaryCaseNumber = primaryCase.CaseNumber;
            // When condensed only 3 jobs call item search: Analytics, Dispositions and Labels.  Analytics needs the case number, so
            // leave the extraneous from getting pulled in.
            // Technically though we should have redacted items show in Analytics, Dispositions, Labels.
            if (!condenseResults)
            {
                itemView.PrimaryCaseOfficerIds = primaryCase.CaseOfficerIds;
                itemView.PrimaryCaseOfficers = primaryCase.CaseOfficers;
                itemView.PrimaryCaseOfficerGroupIds = primaryCase.CaseOfficerGroupIds;
                itemView.PrimaryCaseOfficerGroups = primaryCase.CaseOfficerGroups;
                itemView.PrimaryCaseOffenseTypeId = primaryCase.CaseOffenseTypeId;
                itemView.PrimaryCaseOffenseType = primaryCase.CaseOffenseType;
            }

            // Always false here, whatever the case data holds, and set on every call even when
            // itemView was passed in.
            itemView.IsPrimaryCaseRestricted = false;
            StopStopwatch("6.1");
            #endregion

            return itemView;
        }

        /// <summary>
        /// Collects every person id the document names, custodian, recoverer and the PeopleIds
        /// array, and passes them in one call to the cache. Duplicates are not removed, so an id
        /// that is both custodian and in PeopleIds appears twice; with no ids an empty list is
        /// passed.
        /// </summary>
        private void LazyInitPeople(BsonDocument source)
        {
            var ids = new List<long>();

            // Unlike Convert, a missing CustodianId key is tolerated here and simply contributes
            // nothing.
            var custodianId = source.Contains("CustodianId") ? source.GetValue("CustodianId").AsNullableInt64 : null;
            if (custodianId.HasValue)
            {
                ids.Add(custodianId.Value);
            }

            if (source.TryGetValue("RecoveredById", out BsonValue recoveredById) && recoveredById != BsonNull.Value)
            {
                ids.Add(recoveredById.AsInt64);
            }

            var peopleIdsArr = source.Contains("PeopleIds") ? BsonTypeMapper.MapToDotNetValue(source.GetValue("PeopleIds")) : null;
            if (peopleIdsArr is not null)
            {
                ids.AddRange(source.GetValue("PeopleIds")
                            .AsBsonArray
                            .Select(i => i.AsInt64));
            }
            _dataCache.AddPersonCache(ids);
        }

        /// <summary>
        /// Reads only from the person cache; a person not found there yields an empty string, which
        /// Convert treats as the signal to fall back to the name stored on the document.
        /// </summary>
        private string GetMongoPersonName(long id)
        {
            var person = _dataCache.ItemSearchPerson(id);
            return person != null ? person.Name : string.Empty;
        }

        /// <summary>
        /// Returns whatever the cache holds for the id without a null check; Convert reads fields
        /// from the result directly.
        /// </summary>
        private CaseCacheViewModel GetPrimaryCase(long primaryCaseId)
        {
            return _dataCache.GetCaseForItem(primaryCaseId);
        }

        /// <summary>
        /// Returns null for a null document or one without a CaseNumber key; a CaseNumber that is
        /// not a BSON string throws InvalidCastException.
        /// </summary>
        private string? GetCaseNumber(BsonDocument foundCase)
        {
            if (foundCase == null) { return null; }
            const string caseNumberName = "CaseNumber";
            return foundCase.Contains(caseNumberName) ? foundCase[caseNumberName].AsString : null;
        }

        /// <summary>
        /// Starts a new timing window; each call discards the previous Stopwatch rather than
        /// restarting it.
        /// </summary>
        protected void StartStopwatch()
        {
            this._stopWatch = Stopwatch.StartNew();
        }

        /// <summary>
        /// Receives the label of the section that has just been timed, such as "1.1" or "6.1",
        /// matching the StartStopwatch call before it.
        /// </summary>
        protected void StopStopwatch(string msg)
        {
        }
    }
}
