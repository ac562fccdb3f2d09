/*
 * Caches the tracker's lookup data behind ICacheStrategy. It loads that data on demand from the
 * relational database, through a fresh TrackerContext each time, or from MongoDB collections. Most
 * getters read the key first; on a miss they take a static lock for that cache family, read again,
 * and only then query and store, so callers in one process that miss together do not all query.
 * Small reference tables are cached whole as id-to-name dictionaries, per-organization data under
 * keys built from the organization id, and single records under keys built from their own id. Most
 * Invalidate methods remove a key so that the next getter call reloads it.
 */
using Core.Db;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Extensions;
using Core.Helpers.General;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Core.Helpers.Automapper
{
    /// <summary>
    /// A derived class can override GetLocation, GetLocationDictionaryForOrg and AddPersonCache,
    /// and can reuse the protected location and person keys and _personLock.
    /// </summary>
    public class DataCache : IDataCache
    {
        /// <summary>
        /// Keys without a placeholder name caches that are not split by id; each holds one shared
        /// value for the whole process's cache.
        /// </summary>
        private const string StatusCacheKey = "Statuses";
        private const string CategoryCacheKey = "Categories";
        private const string DispositionAuthorizationStatusKey = "DispositionAuthorizationStatuses";
        private const string DispositionAuthorizationActionKey = "DispositionAuthorizationActions";
        private const string DispositionAuthorizationSecondaryActionKey = "DispositionAuthorizationSecondaryActions";
        private const string CustodyReasonCacheKey = "CustodyReasons";
        /// <summary>
        /// Keys with {0} are filled by string.Format with an id. For example, CaseCacheKey with
        /// case 42 gives "Case-42", and LocationCacheKey with organization 7 gives "Location-7".
        /// </summary>
        private const string UserCacheKey = "User-{0}";
        private const string ItemCacheKey = "Items-{0}";
        private const string ItemViewModelCacheKey = "Item-{0}";
        private const string ItemViewModelCondensedCacheKey = "ItemCondensed-{0}";
        private const string FormCacheKey = "Forms-{0}";
        private const string OfficeNameCacheKey = "OfficeNames";
        private const string OffenseTypeCacheKey = "OffenseTypes";
        private const string OfficesCacheKey = "Offices";
        private const string UserGroupCacheKey = "userGroup-{0}";
        private const string PersonFormattingCacheKey = "PersonFormatting";
        private const string CaseCacheKey = "Case-{0}";
        private const string TagCacheKey = "Tag-{0}";
        private const string OrganizationCacheKey = "Organization-{0}";

        #region Multi-Organization Caches
        /// <summary>
        /// Protected so a derived class builds exactly the same per-organization location keys and
        /// per-person keys as this class.
        /// </summary>
        protected const string LocationCacheKey = "Location-{0}";
        protected const string PersonCacheKey = "Person-{0}";
        #endregion


        /// <summary>
        /// There is one lock per cache family. Because they are static, every DataCache instance in
        /// the process shares them, so the double-checked loads stay serialized even when several
        /// instances exist.
        /// </summary>
        private static readonly object _statusLock = new object();
        private static readonly object _categoryLock = new object();
        private static readonly object _dispositionAuthorizationStatusesLock = new object();
        private static readonly object _custodyLock = new object();
        private static readonly object _userLock = new object();
        private static readonly object _formsLock = new object();
        private static readonly object _itemLock = new object();
        private static readonly object _officeNameLock = new object();
        private static readonly object _offenseTypeLock = new object();
        private static readonly object _officeLock = new object();
        private static readonly object _userGroupLock = new object();
        private static readonly object _personFormattingLock = new object();

        #region Multi-organization lock objects
        private static readonly object _locationLock = new object();
        private static readonly object _dispositionAuthorizationActionsLock = new object();
        private static readonly object _dispositionAuthorizationSecondaryActionsLock = new object();
        private static readonly object _caseLock = new object();
        private static readonly object _tagsLock = new object();
        private static readonly object _organizationLock = new object();
        /// <summary>
        /// Protected so an override of AddPersonCache can take the same lock as this class's
        /// version.
        /// </summary>
        protected static readonly object _personLock = new object();
        #endregion


        /// <summary>
        /// Called for a new context at each use; every caller disposes it with using, so no context
        /// outlives a single load.
        /// </summary>
        private readonly Func<TrackerContext> _dbFactory;

        private readonly IMongoFactory _mongoFactory;
        private readonly IJsonConverter _jsonConverter;
        /// <summary>
        /// Every cached value goes through this strategy. The GetFast/SetFast pair serves only
        /// locations and person names, the plain Get/Set pair serves the other lookups, and the
        /// async calls serve item views, raw strings, and case and category removal.
        /// </summary>
        private readonly ICacheStrategy cacheStrategy;
        private readonly ILogger<DataCache> logger;

        /// <summary>
        /// Only stores the dependencies; nothing is loaded until a getter is called.
        /// </summary>
        public DataCache(Func<TrackerContext> dbFactory, IMongoFactory mongoFactory,
            IJsonConverter jsonConverter, ICacheStrategy cacheStrategy, ILogger<DataCache> logger)
        {
            _dbFactory = dbFactory;
            _mongoFactory = mongoFactory;
            _jsonConverter = jsonConverter;
            this.cacheStrategy = cacheStrategy;
            this.logger = logger;
        }

        /// <summary>
        /// Yields null when the organization's location dictionary is not in the fast cache, and
        /// callers treat that as the signal to load it.
        /// </summary>
        private Dictionary<long, LocationCache> GetLocationsDictionary(long orgId) => cacheStrategy.GetFast<Dictionary<long, LocationCache>>(string.Format(LocationCacheKey,orgId));
        /// <summary>
        /// Returns the cached location for id within orgId, or null. It reads the organization's
        /// dictionary and loads the whole organization under the lock if it is absent. If the
        /// dictionary was already cached but id is missing, it queries that one location, adds it,
        /// and writes the dictionary back.
        /// </summary>
        public virtual LocationCache GetLocation(long id, long orgId)
        {
            // Times only the cache read; a read slower than 10 ms is logged at information level
            // under the name dataCache.locations.
            var sw = System.Diagnostics.Stopwatch.StartNew();
            var cacheDict = GetLocationsDictionary(orgId);
            if (sw.ElapsedMilliseconds > 10)
                logger.LogInformation("func: {func} {ms}", "dataCache.locations", sw.ElapsedMilliseconds);

            // Set when this call loaded the full organization. The lookup is then complete, so a
            // missing id is not queried a second time and null is returned.
            var retrievedMissingOrg = false;
            if (cacheDict == null)
            {
                lock (_locationLock)
                {
                    // Re-read inside the lock, since another thread may have loaded the
                    // organization while this one waited, and loading again would repeat the full
                    // query.
                    cacheDict = GetLocationsDictionary(orgId);
                    if (cacheDict == null)
                    {
                        cacheDict = SetLocationDictForOrg(orgId);
                        retrievedMissingOrg = true;
                    }
                }
            }
            // TryGetValue leaves value null on a miss.
            cacheDict.TryGetValue(id, out var value);
            if (!retrievedMissingOrg)
            {
                if (value == null)
                {
                    lock (_locationLock)
                    {
                        // Checked again under the lock because a concurrent caller may have added
                        // the same id after the first lookup.
                        cacheDict.TryGetValue(id, out value);
                        if (value == null)
                        {
                            using (var context = _dbFactory())
                            {
                                // The OrganizationId filter keeps a location of another
                                // organization out of this organization's dictionary;
                                // SingleOrDefault gives null when nothing matches, and then
                                // nothing is stored.
                                var location = context.Locations
                                    .AsNoTracking()
                                    .Where(l => l.Office.OrganizationId == orgId && l.Id == id)
                                    .Select(l => new
                                    {
                                        l.Id,
                                        l.Name,
                                        l.IsContainer,
                                        l.ParentId
                                    })
                                    .SingleOrDefault();

                                if (location != null)
                                {
                                    value = new LocationCache
                                    {
                                        ParentId = location.ParentId,
                                        IsContainer = location.IsContainer,
                                        Name = location.Name
                                    };
                                    // The indexer, unlike Add, does not throw if the entry
                                    // appeared meanwhile; the whole dictionary is then written
                                    // back with SetFast so the cache holds the added entry.
                                    cacheDict[id] = value;
                                    cacheStrategy.SetFast(string.Format(LocationCacheKey,orgId), cacheDict);
                                }
                            }
                        }
                    }
                }
            }


            return value;
        }

        /// <summary>
        /// Loads every location whose office belongs to orgId, stores the dictionary under that
        /// organization's key and returns it. It takes no lock itself; its callers in this class
        /// hold _locationLock around it. An organization with no locations yields an empty,
        /// non-null dictionary, so later reads treat it as already cached.
        /// </summary>
        private Dictionary<long, LocationCache> SetLocationDictForOrg(long orgId)
        {
            using (var context = _dbFactory())
            {
                var locations = context.Locations
                                .AsNoTracking()
                                .Where(l => l.Office.OrganizationId == orgId)
                                .Select(l => new
                                {
                                    l.Id,
                                    l.Name,
                                    l.IsContainer,
                                    l.ParentId
                                })
                                .ToList();
                var dict = new Dictionary<long, LocationCache>();
                foreach (var location in locations)
                {
                    // Only Name, IsContainer and ParentId are kept; the location id is the
                    // dictionary key.
                    var value = new LocationCache()
                    {
                        Name = location.Name,
                        IsContainer = location.IsContainer,
                        ParentId = location.ParentId

                    };

                    dict.Add(location.Id, value);
                }
                cacheStrategy.SetFast(string.Format(LocationCacheKey, orgId), dict);

                return dict;
            }
        }

        /// <summary>
        /// Uses the same load-if-missing steps as GetLocation, without the single-row fallback. The
        /// result wraps the cached dictionary read-only, so callers cannot change it through the
        /// wrapper, but they still see later additions made by GetLocation.
        /// </summary>
        public virtual System.Collections.ObjectModel.ReadOnlyDictionary<long, LocationCache> GetLocationDictionaryForOrg(long orgId)
        {
            var dict = GetLocationsDictionary(orgId);
            if (dict == null)
            {
                lock (_locationLock)
                {
                    dict = GetLocationsDictionary(orgId);
                    if (dict == null)
                    {
                        dict = SetLocationDictForOrg(orgId);
                    }
                }
            }
            return new ReadOnlyDictionary<long, LocationCache>(dict);

        }

        /// <summary>
        /// Reloads unconditionally and replaces the organization's entry; the lock keeps the reload
        /// from interleaving with the loads in GetLocation and GetLocationDictionaryForOrg.
        /// </summary>
        public void RefreshLocationCacheForOrg(long orgId)
        {
            lock (_locationLock)
            {
                SetLocationDictForOrg(orgId);
            }
        }

        /// <summary>
        /// Office names for all organizations are cached as one dictionary, loaded once under the
        /// lock with the usual recheck.
        /// </summary>
        public string GetOfficeName(long id)
        {
            string value;
            var dict = cacheStrategy.Get<Dictionary<long, string>>(OfficeNameCacheKey);
            if (dict == null)
            {
                lock (_officeNameLock)
                {
                    dict = cacheStrategy.Get<Dictionary<long, string>>(OfficeNameCacheKey);

                    if (dict == null)
                    {
                        using (var context = _dbFactory())
                        {
                            var tmpDict = context.Offices.ToDictionary(l => l.Id, l => l.Name);
                            cacheStrategy.Set(OfficeNameCacheKey, tmpDict);
                            dict = tmpDict;
                        }
                    }
                }
            }

            // An unknown id returns null and does not trigger a reload, so an office missing from
            // the first load stays unknown until the key is removed.
            dict.TryGetValue(id, out value);
            return value;
        }

        /// <summary>
        /// Group names are cached per organization under userGroup-{orgId}, and the same context
        /// serves both queries below. When the dictionary is absent, all groups of the organization
        /// are loaded. When an id is missing, a single query for that group runs, and a found name
        /// is added and written back. Returns null when the group is not in that organization.
        /// </summary>
        public string GetUserGroupName(long id, long orgId)
        {
            var cacheItem = String.Format(UserGroupCacheKey, orgId);
            using (var context = _dbFactory())
            {
                var dict = cacheStrategy.Get<Dictionary<long, string>>(cacheItem);

                string value;
                if (dict == null)
                {
                    lock (_userGroupLock)
                    {
                        var tmpDict = context.UserGroups.Where(u => u.OrganizationId == orgId).ToDictionary(l => l.Id, l => l.Name);
                        cacheStrategy.Set(cacheItem, tmpDict);
                        dict = tmpDict;
                    }
                }

                // For example, a group created after the dictionary was loaded misses here, is
                // fetched by the single-row query, and from then on is served from the cache.
                if (!dict.TryGetValue(id, out value))
                {
                    value = context.UserGroups.Where(u => u.OrganizationId == orgId && u.Id == id).Select(l => l.Name).SingleOrDefault();
                    if (value != null)
                    {
                        dict.Add(id, value);
                        cacheStrategy.Set(cacheItem, dict);
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// Removes only that one entry, and writes the dictionary back only when something was
        /// actually removed. An absent dictionary is left alone, because the next read loads it
        /// fresh.
        /// </summary>
        public void InvalidateUserGroup(long userGroupId, long orgId)
        {
            var cacheItem = String.Format(UserGroupCacheKey, orgId);
            var dict = cacheStrategy.Get<Dictionary<long, string>>(cacheItem);
            if (dict != null)
                if (dict.Remove(userGroupId))
                    cacheStrategy.Set(cacheItem, dict);
        }

        /// <summary>
        /// Offices are cached with their Organization loaded, and each entry is added as it is
        /// first requested rather than all at once. Unknown ids return null and are not stored, so
        /// every such call queries again.
        /// </summary>
        public Office GetOfficeWithOrg(long id)
        {
            Office value;
            var dict = cacheStrategy.Get<Dictionary<long, Office>>(OfficesCacheKey);
            // A miss here covers both an absent dictionary and an absent id, and both are checked
            // again under the lock.
            if (dict == null || !dict.TryGetValue(id, out value))
            {
                lock (_officeLock)
                {
                    dict = cacheStrategy.Get<Dictionary<long, Office>>(OfficesCacheKey);
                    if (dict == null || !dict.TryGetValue(id, out value))
                    {
                        using (var context = _dbFactory())
                        {
                            if (dict == null)
                            {

                                dict = new Dictionary<long, Office>();
                            }

                            if (!dict.TryGetValue(id, out value))
                            {
                                value = context.Offices.Include(x => x.Organization).SingleOrDefault(x => x.Id == id);
                                if (value != null)
                                {
                                    // Clears the organization's list of offices so that the cached
                                    // object graph has no office-organization-office cycle.
                                    value.Organization.Offices = null;
                                    dict.Add(value.Id, value);
                                    cacheStrategy.Set(OfficesCacheKey, dict);
                                }
                            }
                            return value;
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Caches the whole Statuses table as id-to-name; an unknown id returns null without a
        /// reload.
        /// </summary>
        public string GetStatus(long id)
        {
            string value;
            var dict = cacheStrategy.Get<Dictionary<long, string>>(StatusCacheKey);
            if (dict == null)
            {
                lock (_statusLock)
                {
                    dict = cacheStrategy.Get<Dictionary<long, string>>(StatusCacheKey);

                    if (dict == null)
                    {
                        using (var context = _dbFactory())
                        {
                            var tmpDict = context.Statuses.ToDictionary(l => l.Id, l => l.Name);
                            cacheStrategy.Set(StatusCacheKey, tmpDict);
                            dict = tmpDict;
                        }
                    }
                }
            }
            dict.TryGetValue(id, out value);
            return value;
        }

        /// <summary>
        /// Caches the whole Categories table; InvalidateCategories removes it, so the next call
        /// reloads every category.
        /// </summary>
        public string GetCategory(long id)
        {
            string value;
            var dict = cacheStrategy.Get<Dictionary<long, string>>(CategoryCacheKey);
            if (dict == null)
            {
                lock (_categoryLock)
                {
                    using (var context = _dbFactory())
                    {
                        dict = cacheStrategy.Get<Dictionary<long, string>>(CategoryCacheKey);

                        if (dict == null)
                        {
                            var tmpDict = context.Categories.ToDictionary(c => c.Id, c => c.Name);
                            cacheStrategy.Set(CategoryCacheKey, tmpDict);
                            dict = tmpDict;
                        }
                    }
                }
            }
            dict.TryGetValue(id, out value);
            return value;
        }

        /// <summary>
        /// Caches the whole disposition authorization status table; an unknown id returns null.
        /// </summary>
        public string GetDispositionAuthStatus(long id)
        {
            string value;
            var dict = cacheStrategy.Get<Dictionary<long, string>>(DispositionAuthorizationStatusKey);
            if (dict == null)
            {
                lock (_dispositionAuthorizationStatusesLock)
                {
                    using (var context = _dbFactory())
                    {
                        dict = cacheStrategy.Get<Dictionary<long, string>>(DispositionAuthorizationStatusKey);

                        if (dict == null)
                        {
                            var tmpDict = context.DispositionAuthorizationStatuses.ToDictionary(c => c.Id, c => c.Name);
                            cacheStrategy.Set(DispositionAuthorizationStatusKey, tmpDict);
                            dict = tmpDict;
                        }
                    }
                }
            }
            dict.TryGetValue(id, out value);
            return value;
        }

        /// <summary>
        /// Shares GetDispositionAuthActionDict with GetDispositionAuthActionId, so lookups by id
        /// and by name read the same cached table.
        /// </summary>
        public string GetDispositionAuthAction(long id)
        {
            var dict = GetDispositionAuthActionDict();

            dict.TryGetValue(id, out var value);
            return value;
        }

        public long GetDispositionAuthActionId(string name)
        {
            var dict = GetDispositionAuthActionDict();

            // Reverse lookup by exact, case-sensitive name. When nothing matches, FirstOrDefault
            // yields a default pair whose Key is 0, so 0 means not found; if two ids share the
            // name, the first in enumeration order wins.
            return dict.FirstOrDefault(x => x.Value == name).Key;
        }

        /// <summary>
        /// Loads the whole action table once under its lock, and returns the dictionary read from
        /// or stored into the cache.
        /// </summary>
        private Dictionary<long, string> GetDispositionAuthActionDict()
        {
            Dictionary<long, string> dict = cacheStrategy.Get<Dictionary<long, string>>(DispositionAuthorizationActionKey);
            if (dict == null)
            {
                lock (_dispositionAuthorizationActionsLock)
                {
                    using (var context = _dbFactory())
                    {
                        dict = cacheStrategy.Get<Dictionary<long, string>>(DispositionAuthorizationActionKey);

                        if (dict == null)
                        {
                            var tmpDict = context.DispositionAuthorizationActions.ToDictionary(c => c.Id, c => c.Name);
                            cacheStrategy.Set(DispositionAuthorizationActionKey, tmpDict);
                            dict = tmpDict;
                        }
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Caches the whole secondary action table; an unknown id returns null.
        /// </summary>
        public string GetDispositionAuthSecondaryAction(long id)
        {
            string value;
            var dict = cacheStrategy.Get<Dictionary<long, string>>(DispositionAuthorizationSecondaryActionKey);
            if (dict == null)
            {
                lock (_dispositionAuthorizationSecondaryActionsLock)
                {
                    using (var context = _dbFactory())
                    {
                        dict = cacheStrategy.Get<Dictionary<long, string>>(DispositionAuthorizationSecondaryActionKey);

                        if (dict == null)
                        {
                            var tmpDict = context.DispositionAuthorizationSecondaryActions.ToDictionary(c => c.Id, c => c.Name);
                            cacheStrategy.Set(DispositionAuthorizationSecondaryActionKey, tmpDict);
                            dict = tmpDict;
                        }
                    }
                }
            }
            dict.TryGetValue(id, out value);
            return value;
        }

        /// <summary>
        /// Caches the whole custody reason table; an unknown id returns null.
        /// </summary>
        public string GetCustodyReason(long id)
        {
            string value;
            var dict = cacheStrategy.Get<Dictionary<long, string>>(CustodyReasonCacheKey);
            if (dict == null)
            {
                lock (_custodyLock)
                {
                    using (var context = _dbFactory())
                    {
                        dict = cacheStrategy.Get<Dictionary<long, string>>(CustodyReasonCacheKey);

                        if (dict == null)
                        {
                            var tmpDict = context.CustodyReasons.ToDictionary(c => c.Id, c => c.Name);
                            cacheStrategy.Set(CustodyReasonCacheKey, tmpDict);
                            dict = tmpDict;
                        }
                    }
                }
            }
            dict.TryGetValue(id, out value);
            return value;
        }

        /// <summary>
        /// Returns the user's display name, or an empty string when the user is not visible to
        /// orgId.
        /// </summary>
        public string GetUser(long id, long orgId)
        {
            // The key holds only the user id, so a cached name is returned for any orgId, and the
            // organization filter below applies only when the name is loaded.
            var cacheItem = String.Format(UserCacheKey, id);
            var cachedName = cacheStrategy.Get<string>(cacheItem);

            if (cachedName == null)
            {
                lock (_userLock)
                {
                    cachedName = cacheStrategy.Get<string>(cacheItem);
                    if (cachedName == null)
                    {
                        using (var context = _dbFactory())
                        {
                            // Because && binds tighter than ||, a user matches when they belong to
                            // orgId. Otherwise their own organization must not be private, and
                            // they must either be an admin of orgId, hold a permission in one of
                            // its offices, or have IsAdmin set.
                            var user = context.Users
                                                .AsNoTracking()
                                                .Where(u => u.OrganizationId == orgId ||
                                                    u.Organization.Private == false &&
                                                    (u.OrgAdmins.Any(oa => oa.OrganizationId == orgId) ||
                                                     u.UserOfficePermissions.Any(uop => uop.Office.OrganizationId == orgId) ||
                                                     u.IsAdmin
                                                    ))
                                                .Select(u => new
                                                {
                                                    u.Id,
                                                    u.FirstName,
                                                    u.MiddleName,
                                                    u.LastName

                                                }).SingleOrDefault(u => u.Id == id);
                            if (user != null)
                            {
                                var name = UserUtility.GetName(user.FirstName, user.MiddleName, user.LastName);
                                cacheStrategy.Set(cacheItem, name);
                                return name;
                            }

                            // No match yields an empty string rather than null, and nothing is
                            // cached, so the next call queries again.
                            return string.Empty;
                        }
                    }
                }

            }
            return cachedName;
        }

        /// <summary>
        /// Caches a small OrganizationCache per organization. A missing organization returns false
        /// and is not cached.
        /// </summary>
        public bool GetOrganizationUseCaseLevelPermissions(long orgId)
        {
            var cacheItem = String.Format(OrganizationCacheKey, orgId);
            var cachedOrganization = cacheStrategy.Get<OrganizationCache>(cacheItem);

            if (cachedOrganization == null)
            {
                lock (_organizationLock)
                {
                    cachedOrganization = cacheStrategy.Get<OrganizationCache>(cacheItem);
                    if (cachedOrganization == null)
                    {
                        using (var context = _dbFactory())
                        {
                            var org = context.Organizations
                                                .Where(o => o.Id == orgId)
                                                .Select(o => new OrganizationCache
                                                {
                                                    Id = o.Id,
                                                    UseCaseLevelPermissions = o.UseCaseLevelPermissions
                                                })
                                                .SingleOrDefault();
                            if (org != null)
                            {
                                cacheStrategy.Set(cacheItem, org);
                                return org.UseCaseLevelPermissions;
                            }

                            return false;
                        }
                    }
                }

            }
            return cachedOrganization.UseCaseLevelPermissions;
        }


        /// <summary>
        /// Reads the document with _id equal to id from the Mongo cases collection, flattens its
        /// officer and offense fields into a CaseCacheViewModel, and caches it under Case-{id}. A
        /// case that is not found returns null and is not cached.
        /// </summary>
        public CaseCacheViewModel GetCaseForItem(long id)
        {
            var cacheItem = String.Format(CaseCacheKey, id);
            var cachedCase = cacheStrategy.Get<CaseCacheViewModel>(cacheItem);
            if (cachedCase == null)
            {
                lock (_caseLock)
                {
                    cachedCase = cacheStrategy.Get<CaseCacheViewModel>(cacheItem);
                    if (cachedCase == null)
                    {
                        var builder = Builders<BsonDocument>.Filter;
                        var filter = builder.Eq("_id", id);
                        var cases = _mongoFactory.GetCollection<BsonDocument>("cases");
                        var caseRecord = cases.Find(filter).FirstOrDefault();
                        if (caseRecord != null)
                        {
                            // Absent officer arrays default to empty BsonArrays, so the lists are
                            // empty rather than null, and the name lists drop null and empty
                            // entries. Id arrays must hold 64-bit integers, since AsInt64 throws
                            // on other BSON types.
                            var caseOfficerIds = caseRecord.GetValue("CaseOfficerIds", new BsonArray()).AsBsonArray.Values.Select(co => co.AsInt64).ToList();
                            var caseOfficers = caseRecord.GetValue("CaseOfficers", new BsonArray()).AsBsonArray.Values.Select(x => x?.AsString).Where(x => !string.IsNullOrEmpty(x)).ToList();
                            var caseOfficerGroupIds = caseRecord.GetValue("CaseOfficerGroupIds", new BsonArray()).AsBsonArray.Values.Select(x => x.AsInt64).ToList();
                            var caseOfficerGroups = caseRecord.GetValue("CaseOfficerGroups", new BsonArray()).AsBsonArray.Values.Select(x => x?.AsString).Where(x => !string.IsNullOrEmpty(x)).ToList();
                            // CaseOfficerId and CaseOfficer are read through GetValueDefaultIfNull
                            // with the defaults 0 and an empty string. CaseNumber, OffenseTypeId
                            // and OffenseType use the BsonDocument indexer, which throws when the
                            // field is absent.
                            var toReturn = new CaseCacheViewModel
                            {
                                CaseOfficerIds = caseOfficerIds,
                                CaseOfficers = caseOfficers,
                                CaseOfficerGroupIds = caseOfficerGroupIds,
                                CaseOfficerGroups = caseOfficerGroups,
                                CaseOfficerId = caseRecord.GetValueDefaultIfNull("CaseOfficerId",0L).AsInt64,
                                CaseOfficer = caseRecord.GetValueDefaultIfNull("CaseOfficer", string.Empty).ToNullSafeString(),
                                CaseNumber = caseRecord["CaseNumber"].AsString,
                                CaseOffenseTypeId = caseRecord["OffenseTypeId"].AsInt64,
                                CaseOffenseType = caseRecord["OffenseType"].ToNullSafeString()
                            };
                            cacheStrategy.Set(cacheItem, toReturn);
                            return toReturn;
                        }
                    }
                }
            }
            return cachedCase;
        }

        /// <summary>
        /// The names of a person from the fast cache, as AddPersonCache put them there; null when
        /// the person was not added.
        /// </summary>
        public PersonNamesContainer ItemSearchPerson(long personId)
        {
            return cacheStrategy.GetFast<PersonNamesContainer>(String.Format(PersonCacheKey, personId));
        }

        /// <summary>
        /// Call AddPersonCache from first in a batch operation to set cache for the batch.
        /// </summary>
        public virtual void AddPersonCache(List<long> peopleIds)
        {
            // The whole batch runs under _personLock. A second batch waiting on the lock then
            // finds the first batch's people already cached and does not fetch them again.
            lock (_personLock)
            {
                // Held as BsonValue so the Contains below compares against document _id values;
                // each long converts implicitly.
                var peopleIdsToGet = new List<BsonValue>();
                foreach (var personId in peopleIds)
                {
                    var cacheKeyPerson = String.Format(PersonCacheKey, personId);
                    var cachedPerson = cacheStrategy.GetFast<PersonNamesContainer>(cacheKeyPerson);
                    if (cachedPerson == null)
                    {
                        peopleIdsToGet.Add(personId);
                    }
                }
                // Only uncached ids are fetched, in a single query. For example, ids [1, 2, 3]
                // with 2 already cached fetch 1 and 3.
                if (peopleIdsToGet.Count > 0)
                {
                    var people = _mongoFactory.GetCollection<BsonDocument>("people")
                                .AsQueryable()
                                .Where(p => peopleIdsToGet.Contains(p["_id"]))
                                .Select(p => new PersonNamesContainerBson
                                {
                                    Id = p["_id"],
                                    Name = p["Name"],
                                    BusinessName = p["BusinessName"],
                                    Guid = p["Guid"]
                                })
                                .ToList();
                    // Ids with no people document get no entry, so ItemSearchPerson keeps
                    // returning null for them. Id must be a 64-bit integer and Guid a BSON GUID,
                    // or the As conversions throw.
                    foreach (var person in people)
                    {
                        var cacheKeyPerson = String.Format(PersonCacheKey, person.Id);
                        var personNames = new PersonNamesContainer
                        {
                            Id = person.Id.AsInt64,
                            Name = person.Name.ToNullSafeString(),
                            BusinessName = person.BusinessName.ToNullSafeString(),
                            Guid = person.Guid.AsGuid,
                        };
                        cacheStrategy.SetFast<PersonNamesContainer>(cacheKeyPerson, personNames);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a form and the list of custom fields for it, from the cache or the database.
        /// </summary>
        /// <param name="formId">The id of the form to search on</param>
        /// <returns>The form with the CustomFormItem list representing its fields, or null if the form does not exist</returns>
        public CustomFormCache GetFormCustomFields(long formId)
        {
            var cacheItem = String.Format(FormCacheKey, formId);
            var cachedForm = cacheStrategy.Get<CustomFormCache>(cacheItem);
            if (cachedForm == null)
            {
                lock (_formsLock)
                {
                    using (var context = _dbFactory())
                    {
                        cachedForm = cacheStrategy.Get<CustomFormCache>(cacheItem);
                        if (cachedForm == null)
                        {
                            var dbForm = context.Forms
                                .Include(f => f.FormEsMaps)
                                .Include(f => f.FormItems)
                                .ThenInclude(i => i.FormOptions)
                                .FirstOrDefault(f => f.Id == formId);
                            // A missing form returns null without caching, so each call for it
                            // queries the database again.
                            if (dbForm == null)
                            {
                                return null;
                            }

                            // Remove the circular reference between form and its children to prevent serialization errors.
                            foreach(var esMap in dbForm.FormEsMaps)
                                esMap.Form = null;

                            foreach (var formItem in dbForm.FormItems)
                                formItem.Form = null;

                            // Builds the field list from the form's Schema together with its
                            // loaded FormItems and their options.
                            var fields = _jsonConverter.ConvertToCustomFormItemList(dbForm.Schema, dbForm.FormItems, false);

                            // The entity graph and the derived fields are cached as one value, so
                            // InvalidateForm drops both together.
                            var form = new CustomFormCache { Form = dbForm, CustomFormItems = fields };
                            cacheStrategy.Set(cacheItem, form);
                            return form;
                        }
                    }
                }
            }
            return cachedForm;
        }

        /// <summary>
        /// Caches whole OffenseType entities keyed by id. The id must exist: the dictionary indexer
        /// throws KeyNotFoundException otherwise, on both the load path and the cached path.
        /// </summary>
        public string GetOffenseTypeName(long id)
        {
            var cacheItem = OffenseTypeCacheKey;
            var dict = cacheStrategy.Get<Dictionary<long, OffenseType>>(cacheItem);

            if (dict == null)
            {
                lock (_offenseTypeLock)
                {
                    dict = cacheStrategy.Get<Dictionary<long, OffenseType>>(cacheItem);

                    if (dict == null)
                    {
                        using (var context = _dbFactory())
                        {
                            var tmpDict = context.OffenseTypes.ToDictionary(x => x.Id, x => x);
                            cacheStrategy.Set(OffenseTypeCacheKey, tmpDict);
                            return tmpDict[id].Name;
                        }
                    }
                }
            }

            return dict[id].Name;
        }

        /// <summary>
        /// Creates and stores an empty dictionary on first use instead of querying anything. It
        /// returns null for any id not yet given a name through SetPersonFormattedName.
        /// </summary>
        public string GetPersonFormattedName(long id)
        {
            var dict = cacheStrategy.Get<Dictionary<long, string>>(PersonFormattingCacheKey);
            if (dict == null)
            {
                lock (_personFormattingLock)
                {
                    dict = cacheStrategy.Get<Dictionary<long, string>>(PersonFormattingCacheKey);

                    if (dict == null)
                    {
                        dict = new Dictionary<long, string>();
                        cacheStrategy.Set(PersonFormattingCacheKey, dict);
                    }
                }
            }

            if (dict.TryGetValue(id, out string name))
                return name;
            return null;
        }

        /// <summary>
        /// Read, change and write-back all happen under the lock, so two setters in this process
        /// cannot drop each other's entries. An existing name for the same id is overwritten.
        /// </summary>
        public void SetPersonFormattedName(long id, string name)
        {
            lock (_personFormattingLock)
            {
                var dict = cacheStrategy.Get<Dictionary<long, string>>(PersonFormattingCacheKey);
                if (dict == null)
                {
                    dict = new Dictionary<long, string>();
                }
                dict[id] = name;
                cacheStrategy.Set(PersonFormattingCacheKey, dict);
            }
        }

        /// <summary>
        /// Only the cache entry is dropped; the next GetFormCustomFields call reloads the form from
        /// the database.
        /// </summary>
        public void InvalidateForm(long formId)
        {
            var cacheItem = String.Format(FormCacheKey, formId);
            cacheStrategy.Remove(cacheItem);
        }

        public void InvalidatePerson(long personId)
        {
            var cacheItem = String.Format(PersonCacheKey, personId);
            cacheStrategy.Remove(cacheItem);
        }

        /// <summary>
        /// Dropping the name makes the next GetUser call query the database again.
        /// </summary>
        public void InvalidateUser(long userId)
        {
            var cacheItem = String.Format(UserCacheKey, userId);
            cacheStrategy.Remove(cacheItem);
        }

        private class ItemSequentialInfoContainerBson
        {
            public BsonValue Id { get; set; }
            public BsonValue SequentialCaseId { get; set; }
            public BsonValue SequentialOrgId { get; set; }
        }
        /// <summary>
        /// Serializes the value to a camel-case JSON string before storing it, with a default ttl
        /// of five minutes. GetCacheItem hands that string back without deserializing it.
        /// </summary>
        public async Task SetCacheItem(string cacheKey, object value, long ttlMinutes = 5)
        {
            await cacheStrategy.SetAsync(cacheKey, _jsonConverter.SerializeObjectAsCamelCase(value),ttlMinutes);
        }
        public async Task<string> GetCacheItem(string cacheKey)
        {
            return await cacheStrategy.GetAsync<string>(cacheKey);
        }
        /// <summary>
        /// Returns tag view models in the order of tagIds, skipping ids with no tag; a repeated id
        /// gives a repeated result. Misses are loaded in one query and cached per tag, then every
        /// id is read from the cache again to build the result. The lock spans the whole method, so
        /// concurrent callers do not load the same missing tags twice.
        /// </summary>
        public List<TagViewModel> GetTagModels(IEnumerable<long> tagIds)
        {
            lock (_tagsLock)
            {
                //Get all the tagModels from cache and separate not found from found
                var tagsToGetFromDb = new List<long>();
                foreach (var id in tagIds)
                {
                    var cacheItem = string.Format(TagCacheKey, id);
                    var tag = cacheStrategy.Get<TagViewModel>(cacheItem);
                    if (tag == null)
                    {
                        tagsToGetFromDb.Add(id);
                    }
                }
                if (tagsToGetFromDb.Any())
                {
                    using (var context = _dbFactory())
                    {
                        // Only the tags that missed are queried; an id with no row simply produces
                        // no entry and is dropped from the result.
                        var tagsFromDB = context.TagModels
                            .Where(x => tagsToGetFromDb.Contains(x.Id))
                            .Select(x => new TagViewModel {Color = x.Color, tagModelId = x.Id, Name = x.Name, 
                                TagUsedBy = x.TagUsedBy,
                                Active = x.Active
                            })
                            .ToList();
                        foreach (var tag in tagsFromDB)
                        {
                            var cacheItem = string.Format(TagCacheKey, tag.tagModelId);
                            cacheStrategy.Set(cacheItem, tag);
                        }
                    }
                }

                //Now get all with cacheStrategy.Get
                return tagIds
                    .Select(id => cacheStrategy.Get<TagViewModel>(string.Format(TagCacheKey, id)))
                    .Where(x=>x != null)
                    .ToList();
            }
        }

        public void InvalidateTag(long tagId)
        {
            var cacheItem = string.Format(TagCacheKey, tagId);
            cacheStrategy.Remove(cacheItem);
        }

        public void InvalidateClp(IEnumerable<CaseLevelPermissionsEntity> clpEntities)
        {
        }

        /// <summary>
        /// Removes the Case-{id} entry so that the next GetCaseForItem call reads Mongo again.
        /// </summary>
        public async Task InvalidateCase(long caseId)
        {
            var cacheKey = string.Format(CaseCacheKey, caseId);
            await cacheStrategy.RemoveAsync(cacheKey);      
        }
        /// <summary>
        /// Drops the whole category dictionary, so the next GetCategory call reloads every
        /// category.
        /// </summary>
        public async Task InvalidateCategories()
        {
            await cacheStrategy.RemoveAsync(CategoryCacheKey);
        }

        /// <summary>
        /// Starts every removal before awaiting any of them, then waits for all. If one fails, the
        /// returned task faults after the others complete.
        /// </summary>
        public async Task InvalidateCases(IEnumerable<long> caseIds)
        {
            var removals = new List<Task>();
            foreach (var caseId in caseIds)
            {
                removals.Add(InvalidateCase(caseId));
            }
            await Task.WhenAll(removals);
        }

        /// <summary>
        /// The full and condensed views of an item live under separate keys, Item-{id} and
        /// ItemCondensed-{id}, and are set and read independently of each other.
        /// </summary>
        public async Task SetItemViewModel(ItemViewModelList item)
        {
            var cacheKey = string.Format(ItemViewModelCacheKey, item.Id);
            await cacheStrategy.SetAsync(cacheKey, item);
        }
        public async Task SetItemViewModelCondensed(ItemViewModelList item)
        {
            var cacheKey = string.Format(ItemViewModelCondensedCacheKey, item.Id);
            await cacheStrategy.SetAsync(cacheKey, item);
        }
        /// <summary>
        /// Returns null when the condensed view was never set or has been removed.
        /// </summary>
        public async Task<ItemViewModelList> GetItemViewModelCondensed(long id)
        {
            var cacheKey = string.Format(ItemViewModelCondensedCacheKey, id);
            return await cacheStrategy.GetAsync<ItemViewModelList>(cacheKey);
        }
        public async Task<ItemViewModelList> GetItemViewModel(long id)
        {
            var cacheKey = string.Format(ItemViewModelCacheKey, id);
            return await cacheStrategy.GetAsync<ItemViewModelList>(cacheKey);
        }
        /// <summary>
        /// Runs all item invalidations concurrently and awaits them together, as InvalidateCases
        /// does for cases.
        /// </summary>
        public async Task InvalidateItemViewModels(IEnumerable<long> itemIds)
        {
            var removals = new List<Task>();
            foreach (var itemId in itemIds)
            {
                removals.Add(InvalidateItemViewModel(itemId));
            }
            await Task.WhenAll(removals);
        }

        /// <summary>
        /// Clears both the full and the condensed view of the item, awaiting the first removal
        /// before starting the second.
        /// </summary>
        public async Task InvalidateItemViewModel(long itemId)
        {
            var cacheKey = string.Format(ItemViewModelCacheKey, itemId);
            var condensedCacheKey = string.Format(ItemViewModelCondensedCacheKey, itemId);
            await cacheStrategy.RemoveAsync(cacheKey);
            await cacheStrategy.RemoveAsync(condensedCacheKey);

        }
    }
}
