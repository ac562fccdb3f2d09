/*
 * Resolves a search string into location suggestions for one office. It tries, in order, an exact
 * barcode GUID, a legacy barcode, a case-insensitive name substring and a slash-separated
 * hierarchy path, and stops at the first stage that finds anything. The first three stages narrow
 * an Entity Framework query held in _selectedLocations. The path stage runs raw SQL against
 * LocationHierarchyView into _selectedHierarchy. Both kinds of result are optionally filtered by
 * access rights, given a readable name path and an item count from the Mongo "items" collection,
 * and ordered containers first; the private steps read fields that GetOfficeLocations sets, so
 * they only work after it runs.
 */
using AutoMapper;
using Core.Db;
using Core.Db.Models;
using Core.Helpers.Locations;
using Core.Helpers.Querying;
using Core.Db.Mongo;
using Microsoft.EntityFrameworkCore;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace API.Classes
{
    public class LocationTypeAheadHelper : ILocationTypeAheadHelper
    {
        /// <summary>
        /// Row cap for the raw SQL hierarchy queries, interpolated into their TOP clauses and, for
        /// the restricted top-level search, into the HAVING limit.
        /// </summary>
        public const int NumberToRetrieve = 100;
        public const int ContainersCountLimit = 5;
        public const int LocationCountLimit = 10;
        /// <summary>
        /// Creates a new TrackerContext per use; each method wraps its context in using, so it is
        /// disposed when that method ends.
        /// </summary>
        private readonly Func<TrackerContext> dbFactory;
        /// <summary>
        /// Mongo collection of item documents, queried here only for counts by LocationId and, in
        /// GetItemCount, CurrentOfficeId.
        /// </summary>
        private readonly IMongoCollection<BsonDocument> _itemCollection;
        private readonly ILocationHelper locationHelper;
        private readonly IMapper mapper;

        /// <summary>
        /// Per-call search state: GetOfficeLocations overwrites these at the start of each call,
        /// and the private stages read them instead of taking parameters.
        /// </summary>
        private string _search;
        private long _officeId;
        private bool _accessibleOnly;
        private long _organizationId;
        private long _userId;
        private bool _isAdmin;
        private bool _isOrgAdmin;
        private bool _containersOnly;
        /// <summary>
        /// Base query for the office's active locations, containers first; the barcode, legacy and
        /// name stages narrow it, and ConvertLocationToTypeahead re-queries it by Id, so it must
        /// still be tied to an open context when that runs.
        /// </summary>
        private IQueryable<Location> _officeLocations;
        /// <summary>
        /// The user's group ids in this office; DetectInaccessibleLocations loads them only while
        /// null and then reuses them on later calls to the same instance, while
        /// GetTopLevelHierarchy reloads them every time.
        /// </summary>
        private List<long> _idsOfGroupsUserBelongsTo;

        /// <summary>
        /// Start out empty so the Any() checks are valid before any stage assigns them.
        /// </summary>
        private IQueryable<Location> _selectedLocations = new List<Location>().AsQueryable();
        private List<LocationQueryViewModel> _selectedHierarchy = new List<LocationQueryViewModel>();

        public LocationTypeAheadHelper(Func<TrackerContext> dbFactory, 
                                       IMongoFactory mongoFactory,
                                       ILocationHelper locationHelper,
                                       IMapper mapper)
        {
            _itemCollection = mongoFactory.GetCollection<BsonDocument>("items");
            this.dbFactory = dbFactory;
            this.locationHelper = locationHelper;
            this.mapper = mapper;
        }

        /// <summary>
        /// Returns the first non-empty stage result; IsFoundByBarcode is true only for the GUID or
        /// legacy barcode stages. The conversions run inside the using block because
        /// _selectedLocations is a deferred query over db that executes only during conversion.
        /// </summary>
        public async Task<FoundLocations> GetOfficeLocations(string search,
                                                           long officeId,
                                                           bool containersOnly,
                                                           bool accessibleOnly,
                                                           long userId,
                                                           bool isAdmin,
                                                           bool isOrgAdmin,
                                                           long organizationId)
        {
            using (var db = dbFactory())
            {
                _search = search;
                _officeId = officeId;
                _accessibleOnly = accessibleOnly;
                _organizationId = organizationId;
                _userId = userId;
                _isAdmin = isAdmin;
                _isOrgAdmin = isOrgAdmin;
                _containersOnly = containersOnly;

                //Current Office Locations
                _officeLocations = db.Locations
                                    .Include(i => i.Hierarchies)
                                    .Where(i => i.OfficeId == _officeId)
                                    .Where(i => i.Active == true)
                                    .OrderByDescending(k=>k.IsContainer);

                // Applied to the base query, so every later query built on it, including the
                // view-model lookups, sees only containers.
                if (containersOnly)
                    _officeLocations = _officeLocations.Where(i => i.IsContainer);

                //By Barcode
                GetByBarcode();
                // Any() executes the narrowed query; a match returns at once and skips the legacy,
                // name and hierarchy stages.
                if (_selectedLocations.Any()) return new FoundLocations { Locations = await ConvertLocationToTypeahead(), IsFoundByBarcode = true };

                //By Legacy Barcode
                GetByLegacyBarcode();
                // The legacy stage always replaces _selectedLocations, so this check sees only
                // exact LegacyBarcode matches of the raw search text.
                if (_selectedLocations.Any()) return new FoundLocations { Locations = await ConvertLocationToTypeahead(), IsFoundByBarcode = true };

                //By Name
                GetByName();
                // When the search contains '/', GetByName assigns nothing, the empty legacy result
                // stays in place, and control falls through to the hierarchy stage.
                if (_selectedLocations.Any()) return new FoundLocations { Locations = await ConvertLocationToTypeahead(), IsFoundByBarcode = false };

                //By Hierarchy
                await GetHierarchyByName();
                // The hierarchy stage fills _selectedHierarchy rather than _selectedLocations, so
                // it is tested and converted separately.
                if (_selectedHierarchy.Any()) return new FoundLocations { Locations = await ConvertLocationHierarchyToTypeAhead(), IsFoundByBarcode = false };

                //Return Empty List
                return new FoundLocations();
            }
            
        }

        /// <summary>
        /// Narrows the query only when the search text parses as a GUID; otherwise
        /// _selectedLocations is not assigned here.
        /// </summary>
        private void GetByBarcode()
        {
            Guid tmpGuid = Guid.Empty;
            if (Guid.TryParse(_search, out tmpGuid))
            {
                _selectedLocations = _officeLocations
                                    .Where(l => l.Barcode.Equals(tmpGuid));
            }
        }

        private void GetByLegacyBarcode()
        {
            _selectedLocations = _officeLocations
                                       .Where(l => l.LegacyBarcode == _search);
        }

        /// <summary>
        /// Case-insensitive substring match with both sides lowered, so "shelf" matches a location
        /// named "Top Shelf 2". Text containing '/' is left to the hierarchy stage.
        /// </summary>
        private void GetByName()
        {
            if (!_search.Contains('/'))
            {
                _selectedLocations = _officeLocations
                                   .Where(l => l.Name.ToLower()
                                                     .Contains(_search.ToLower()));
            }
         }

        /// <summary>
        /// No filter when access checks are off or the user is an admin, an organization match for
        /// org admins, and per-location group checks for everyone else.
        /// </summary>
        private async Task AddFilterIfAccessibleOnly()
        {
            if (!_accessibleOnly) { return; }
            if (_isAdmin) { return; }

            if (_isOrgAdmin)
            {
                _selectedLocations = _selectedLocations
                                     .Include(l => l.Office)
                                     .Where(l => l.Office.OrganizationId == _organizationId);
                return;
            }

            // Executes the current query to collect its ids as a comma-separated list, such as
            // "4,9,17", which is the form the hierarchy helper takes.
            string selectedLocationIdsString = string.Join(',', _selectedLocations.Select(l => l.Id));

            List<long> inaccessibleLocationIds = await DetectInaccessibleLocations(selectedLocationIdsString);

            // The query is rebuilt only when something has to be excluded.
            if (inaccessibleLocationIds.Any())
            {
                _selectedLocations = _selectedLocations
                                     .Where(l => !inaccessibleLocationIds.Contains(l.Id));
            }
        }

        /// <summary>
        /// Returns the ids whose hierarchy carries none of the user's group ids; a blank id list
        /// gives an empty result without loading any hierarchies.
        /// </summary>
        private async Task<List<long>> DetectInaccessibleLocations(string locationIdsString)
        {
            using (var db = dbFactory())
            {
                if (_idsOfGroupsUserBelongsTo == null)
                {
                    await GetIdsOfGroupsUserBelongsTo(db);
                }

                var inaccessibleLocationIds = new List<long>();

                if (string.IsNullOrWhiteSpace(locationIdsString))
                {
                    return inaccessibleLocationIds;
                }

                var locationHierarchies = await locationHelper.GetLocationHierarchyNodeList(db, locationIdsString).ToListAsync();

                foreach (var locationHierarchy in locationHierarchies)
                {
                    var groupIdListForLocation = locationHelper.GetGroupIdListForLocation(locationHierarchy);
                    // A location is accessible when any group along its hierarchy is one of the
                    // user's groups, so a location with no groups at all counts as inaccessible.
                    bool isLocationAccessible = groupIdListForLocation.Any(l =>_idsOfGroupsUserBelongsTo.Contains(l));

                    if (!isLocationAccessible)
                    {
                        inaccessibleLocationIds.Add(locationHierarchy.Id);
                    }
                }

                return inaccessibleLocationIds;
            }
        }

        /// <summary>
        /// Applies the access filter, reads each location's id from its absolute lineage,
        /// re-fetches it from the office query, fills fields and counts, then orders the entries
        /// and sets their name paths.
        /// </summary>
        private async Task<IEnumerable<LocationTypeAdheadViewModel>> ConvertLocationToTypeahead()
        {
            await AddFilterIfAccessibleOnly();

            // First takes the first hierarchy whose lineage starts with '/', so each matched
            // location needs one. For "/12/45/", the trailing slash is trimmed and the split gives
            // "", "12" and "45".
            var locationsWithParents = _selectedLocations
                    .Select(l => new LocationWithParents
                        {
                            Id = l.Id,
                            ParentIds = l.Hierarchies.Where(h => h.Lineage.StartsWith("/")).First().Lineage.TrimEnd('/').Split('/')
                        }
                    );

            // ToList runs the query; the pairs then flatten each location with each of its lineage
            // segments.
            var locationParentPairs = locationsWithParents.ToList()
                .SelectMany(location =>
                            location.ParentIds.Select(parent =>
                                 new
                                 {
                                     LocationId = location.Id,
                                     ParentId = parent
                                 })
                            );

            

            // DistinctBy keeps one pair per location, so each location is fetched once from
            // _officeLocations. Counts are read here through Result and set again by
            // SetPathAndCount.
            var typeaheadLocations = locationParentPairs.DistinctBy(r => r.LocationId)
                .SelectMany(r => _officeLocations
                                  .Where(i => i.Id == r.LocationId))
                .Where(k => k.Active)
                                .Select(o => new LocationTypeAdheadViewModel()
                                {
                                    Id = o.Id,
                                    Name = o.Name,
                                    Lineage = o.Hierarchies.Where(h => h.Lineage.StartsWith("/")).First().Lineage,
                                    Active = o.Active,
                                    IsContainer = o.IsContainer,
                                    Barcode = o.Barcode,
                                    CanStoreHere = o.CanStoreHere,
                                    Count = GetItemCount(o.Id).Result
                                })
                .OrderByDescending(k => k.IsContainer)
                .ToList();
                
            var typeaheadLocationList = typeaheadLocations.ToList();

            // The groups are appended in a fixed order: active containers, then active
            // non-containers, then inactive entries.
            var locationContainers = typeaheadLocationList
                                .Where(k => k.IsContainer && k.Active);
                            
            var locationsNotContainers = typeaheadLocations
                                .Where(k => !k.IsContainer && k.Active);
            var locationsNotActive = typeaheadLocations
                                .Where(k => !k.Active);
            var locations = new List<LocationTypeAdheadViewModel>();
            locations.AddRange(locationContainers.ToList());
            locations.AddRange(locationsNotContainers.ToList());
            locations.AddRange(locationsNotActive.ToList());

            // Each entry costs one database context, one Single lookup per lineage id and one
            // Mongo count.
            foreach (var loc in locations)
            {
                await SetPathAndCount(loc);
            }

            return locations;
        }

        /// <summary>
        /// Appends a marker row when more than 15 locations were found but does not trim the list.
        /// For 40 found it reports 25: Count is -1 and Path is "25" followed by the
        /// LocationsNotShown text, with N0 formatting giving group separators such as "1,250".
        /// </summary>
        private List<LocationTypeAdheadViewModel> AddMoreLocationsFoundThanDisplayedNotificationIfNecessary(List<LocationTypeAdheadViewModel> locations, int countOfLocationsFound)
        {
            bool notEnoughLocationsFoundToWarrantNotification = countOfLocationsFound <= 15;

            if (notEnoughLocationsFoundToWarrantNotification) { return locations; }

            int countOfLocationsNotShown = countOfLocationsFound - 15;
            string countOfNotShown = countOfLocationsNotShown.ToString("N0");
            var moreLocationsNotification = new LocationTypeAdheadViewModel
            {
                Count = -1,
                Path = $"{countOfNotShown} {StringConstants.LocationsNotShown}"
            };

            locations.Add(moreLocationsNotification);
            return locations;
        }

        /// <summary>
        /// Counts item documents whose CurrentOfficeId is the searched office and whose LocationId
        /// matches, so it depends on _officeId having been set by GetOfficeLocations.
        /// </summary>
        private async Task<long> GetItemCount(long locationId)
        {
            var filter = Builders<BsonDocument>.Filter.Eq("CurrentOfficeId", _officeId) 
                       & Builders<BsonDocument>.Filter.Eq("LocationId", locationId);

            return await _itemCollection.Find(filter).CountDocumentsAsync();
        }

        /// <summary>
        /// Counts across all offices: unlike GetItemCount it filters only on LocationId and needs
        /// no prior search state.
        /// </summary>
        public async Task<long> GetItemCountInLocation(long locationId)
        {
            var filter = Builders<BsonDocument>.Filter.Eq("LocationId", locationId);

            return await _itemCollection.Find(filter).CountDocumentsAsync();
        }

        /// <summary>
        /// The slashes in _search choose the form of search. "/" lists top-level locations; "/War",
        /// with one leading slash, prefix-matches top-level names; any other text containing '/'
        /// walks named levels. Text without '/' leaves _selectedHierarchy unchanged.
        /// </summary>
        private async Task GetHierarchyByName()
        {
            using (var db = dbFactory())
            {
                if (_search == "/")
                {
                    await GetTopLevelHierarchy();
                }
                else if (_search.StartsWith("/") && _search.Count(x => x == '/') == 1)
                {
                    await GetHierarchyOnlyFromFirstLevel();
                }
                else if (_search.Contains('/'))
                {
                    /*
                     * SQL Search cheat sheet:
                     * LIKE statement: https://docs.microsoft.com/en-us/sql/t-sql/language-elements/like-transact-sql?view=sql-server-ver15
                     * % - Any string of zero or more characters
                     * _ - Any single character
                     * [] - Any single character within the specified range (example: [a-f]) or set (example: [abcdef])
                     * [^] - Any single character not within the specified range (example: [^a-f]) or set (example: [^abcdef])
                     */

                    List<string> locationsNameList = _search.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).ToList();

                    // sb accumulates one T-SQL variable per resolved level, and lineageSb builds
                    // the matching lineage expression from those variables.
                    var sb = new StringBuilder();

                    var lineageSb = new StringBuilder();

                    // A trailing slash means every segment is a full name and the children of the
                    // last one are listed; otherwise the final segment is a partial name matched
                    // with LIKE. Both "Warehouse/Shelf A/Bin" and "Warehouse/Shelf A/" give 2
                    // names to resolve.
                    int namesCount = _search.EndsWith("/") ? locationsNameList.Count : locationsNameList.Count - 1;
                    string[] locationsNames = new string[namesCount];

                    for (int i = 0; i < namesCount; i++)
                    {
                        // Each segment is trimmed, so "Warehouse / Shelf A" resolves the same
                        // names as "Warehouse/Shelf A".
                        string name = locationsNameList[i].Trim();
                        
                        // The first level is resolved by name at Level 1, and each deeper level
                        // must also have the previous variable as its parent, so @Id1 is a child
                        // of @Id0. Names go in as @pName parameters; only the index and level
                        // number are interpolated.
                        if (i == 0)
                        {
                            sb.Append($@"
                                declare @Id{i} bigint
                                SELECT @Id{i} = l.Id 
                                FROM [dbo].[Locations] l  
                                join [dbo].LocationHierarchyView v
                                on l.Id = v.Id
                                WHERE l.Name = @pName{i} and
                                      l.OfficeId = @pOfficeId and
                                      v.Level = {i + 1}
                        ");
                        }
                        else
                        {
                            sb.Append($@"
                                declare @Id{i} bigint
                                SELECT @Id{i} = l.Id 
                                FROM [dbo].[Locations] l  
                                join [dbo].LocationHierarchyView v
                                on l.Id = v.Id
                                WHERE l.Name = @pName{i} and
                                      l.OfficeId = @pOfficeId and
                                      v.Level = {i + 1} and
                                      v.ParentId = @Id{i - 1}
                        ");
                        }

                        locationsNames[i] = name;
                        // For two levels this yields " + CONVERT(varchar(MAX), @Id0) + '/' +
                        // CONVERT(varchar(MAX), @Id1) + '/'", which the final WHERE appends after
                        // its leading lineage pattern.
                        lineageSb.Append($" + CONVERT(varchar(MAX), @Id{i}) + '/'");
                    }

                    string sqlQuery = String.Empty;
                    string lastLocationName = string.Empty;
                    // With a trailing slash, ParentLineage must start with "/id0/id1/", and Level
                    // is one more than the segment count, 3 for "Warehouse/Shelf A/", giving the
                    // direct children of the last resolved location.
                    if (_search.EndsWith("/"))
                    {
                        sqlQuery = $@"
                        {sb}

                        SELECT TOP {NumberToRetrieve} l.Id, l.Name, l.Active, l.Barcode, l.CanStoreHere, v.Lineage, l.HasChildren, l.IsContainer, l.LegacyBarcode
                          FROM [dbo].[Locations] l  
                          join [dbo].LocationHierarchyView v
                          on l.Id = v.Id
                          WHERE l.OfficeID = @pOfficeId and
                                (v.ParentLineage like '/' {lineageSb} + '%') and
                                v.Level = {locationsNameList.Count + 1}
                          ";

                        // Appended after the last WHERE condition, so it is ANDed into that
                        // clause.
                        if (_containersOnly)
                        {
                            sqlQuery += " AND l.IsContainer=1";                            
                        } 
                    }
                    else
                    {
                        // Without a trailing slash, the resolved ids may sit anywhere in
                        // ParentLineage after a slash, the last segment is matched as a substring,
                        // and Level must equal the number of distinct segments unless containers
                        // only are searched. For "Warehouse/Shelf A/Bin" that means Level 3 and a
                        // name like "%Bin%".
                        sqlQuery = $@"
                        {sb}

                        SELECT TOP {NumberToRetrieve} l.Id, l.Name, l.Active, l.Barcode, l.CanStoreHere, v.Lineage, l.HasChildren, l.IsContainer, l.LegacyBarcode
                          FROM [dbo].[Locations] l  
                          join [dbo].LocationHierarchyView v
                          on l.Id = v.Id
                          WHERE l.OfficeID = @pOfficeId and
                                (v.ParentLineage like '%/' {lineageSb} + '%') and
                                l.Name like @pNameLast and
                                  v.Level = (case when @pIsContainersSearch = 1 then v.Level else {locationsNameList.Distinct().Count()} end)
                        ";
                        if (_containersOnly)
                        {
                            sqlQuery += " AND l.IsContainer=1";
                        }
                        lastLocationName = locationsNameList.Last();
                    }

                    // Three fixed parameters plus one per resolved name, so 5 for two names;
                    // pNameLast and pIsContainersSearch are always supplied, although the
                    // trailing-slash SQL does not reference them.
                    int parametersCount = locationsNames.Length + 3;
                    object[] queryParameters = new object[parametersCount];
                    queryParameters[0] = new Microsoft.Data.SqlClient.SqlParameter("pOfficeId", _officeId);
                    // With a trailing slash, lastLocationName stays empty and the pattern becomes
                    // "%%".
                    queryParameters[1] = new Microsoft.Data.SqlClient.SqlParameter("pNameLast", $"%{lastLocationName}%");
                    queryParameters[2] = new Microsoft.Data.SqlClient.SqlParameter("pIsContainersSearch", _containersOnly ? 1 : 0);
                    
                    for (int i = 0; i < locationsNames.Length; i++)
                    {
                        queryParameters[i + 3] = new Microsoft.Data.SqlClient.SqlParameter($"pName{i}", locationsNames[i]);
                    }

                    var queryFromSql = db.LocationQueryView.FromSqlRaw(
                        sqlQuery,
                        queryParameters
                    );

                    _selectedHierarchy = await queryFromSql.ToListAsync();
                }
            }
        }

        /// <summary>
        /// Reads the distinct group ids the user holds in the current office and replaces the
        /// cached list.
        /// </summary>
        private async Task GetIdsOfGroupsUserBelongsTo(TrackerContext db)
        {
            var groupIds = db.UserOfficePermissions.Where(op => op.UserId == _userId && op.OfficeId == _officeId)
                                            .Select(op => op.GroupId)
                                            .Distinct();
            _idsOfGroupsUserBelongsTo = await groupIds.ToListAsync();
        }

        /// <summary>
        /// Non-admin users with access checks get only level-1 locations linked to one of their
        /// groups, found through two queries; everyone else gets up to NumberToRetrieve top-level
        /// rows.
        /// </summary>
        private async Task GetTopLevelHierarchy()
        {
            using (var db = dbFactory())
            {
                if (!_isAdmin && !_isOrgAdmin && _accessibleOnly)
                {
                    await GetIdsOfGroupsUserBelongsTo(db);

                    // Returns without assigning _selectedHierarchy when the user has no groups in
                    // this office.
                    if (_idsOfGroupsUserBelongsTo.Count == 0)
                    {
                        return;
                    }

                    // The group ids are joined into the IN list, such as "3,8". GROUP BY yields
                    // one row per location, and HAVING drops any location with more than
                    // NumberToRetrieve matching group rows.
                    string sqlQuery = $@"
						 SELECT l.Id
                          FROM [dbo].[Locations] l  
                          JOIN [dbo].LocationHierarchyView v ON l.Id = v.Id
						  left outer join [dbo].GroupLocations g ON g.Location_Id=l.Id                          
                          WHERE l.OfficeID = @pOfficeId AND v.Level = 1 AND g.Group_Id in ({string.Join(",",_idsOfGroupsUserBelongsTo)})
                            {(_containersOnly ? "AND l.IsContainer=1 " : "")}
                          GROUP BY l.Id
						  HAVING COUNT(l.Id) <= {NumberToRetrieve}
                        ";

                    List<long> locationIds = new List<long>();

                    // A plain reader on the context's connection is enough because only ids come
                    // back; OpenConnection is called because creating a command does not open the
                    // connection.
                    using (var command = db.Database.GetDbConnection().CreateCommand())
                    {
                        command.CommandText = sqlQuery;
                        command.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter("pOfficeId", _officeId));
                        db.Database.OpenConnection();
                        using (var result = command.ExecuteReader())
                        {
                            while (result.Read())
                            {
                                // Read as 64-bit values to match the bigint Id column.
                                locationIds.Add(result.GetInt64(0));
                            }
                        }
                    }

                    if (locationIds.Count == 0)
                    {
                        return;
                    }

                    // The second query loads full rows for the ids just read; those come from the
                    // reader as longs before they are joined into the IN list.
                    sqlQuery = $@"
                        SELECT TOP {NumberToRetrieve} l.Id, l.Name, l.Active, l.Barcode, l.CanStoreHere, v.Lineage, l.HasChildren, l.IsContainer, l.LegacyBarcode
                          FROM [dbo].[Locations] l  
                          JOIN [dbo].LocationHierarchyView v ON l.Id = v.Id
                          WHERE l.Id in ({string.Join(", ", locationIds)})
                        ";

                    var queryFromSql = db.LocationQueryView.FromSqlRaw(
                        sqlQuery
                    );

                    _selectedHierarchy = await queryFromSql.ToListAsync();
                    
                    return;
                }

                // Unrestricted path, used by admins, org admins and callers that did not ask for
                // accessible-only results.
                string sqlQuery2 = $@"
                        SELECT TOP {NumberToRetrieve} l.Id, l.Name, l.Active, l.Barcode, l.CanStoreHere, v.Lineage, l.HasChildren, l.IsContainer, l.LegacyBarcode
                          FROM [dbo].[Locations] l  
                          JOIN [dbo].LocationHierarchyView v
                          ON l.Id = v.Id
                          WHERE l.OfficeID = @pOfficeId AND v.Level = 1
                        ";
                if (_containersOnly)
                {
                    sqlQuery2 += " AND l.IsContainer=1";
                }

                var queryFromSql2 = db.LocationQueryView.FromSqlRaw(
                    sqlQuery2,
                    new Microsoft.Data.SqlClient.SqlParameter("pOfficeId", _officeId)
                );

                _selectedHierarchy = await queryFromSql2.ToListAsync();
            }          
        }

        /// <summary>
        /// For "/War", the first non-empty segment "War" becomes the pattern "War%", so "Warehouse"
        /// matches but "Old War" does not.
        /// </summary>
        private async Task GetHierarchyOnlyFromFirstLevel()
        {
                using (var db = dbFactory())
                {
                    string firstLevel = _search.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).First();

                    string sqlQuery = $@"
                    SELECT TOP {NumberToRetrieve} l.Id, l.Name, l.Active, l.Barcode, l.CanStoreHere, v.Lineage, l.HasChildren, l.IsContainer, l.LegacyBarcode
                      FROM [dbo].[Locations] l  
                      JOIN [dbo].LocationHierarchyView v
                      ON l.Id = v.Id
                      WHERE l.OfficeID = @pOfficeId
                        AND v.Level = 1
                        AND l.Name LIKE @pName
                    ";

                    if (_containersOnly)
                    {
                        sqlQuery += " AND l.IsContainer=1";
                    }

                    var queryFromSql = db.LocationQueryView.FromSqlRaw(
                        sqlQuery,
                        new Microsoft.Data.SqlClient.SqlParameter("pOfficeId", _officeId),
                        new Microsoft.Data.SqlClient.SqlParameter("pName", firstLevel + "%")
                    );

                    _selectedHierarchy = await queryFromSql.ToListAsync();
                }
        }

        /// <summary>
        /// Builds view models from hierarchy rows and sets their paths and counts. For non-admin
        /// accessible-only searches it then drops inaccessible ids, groups the rest by container
        /// and activity in lineage order, and appends the overflow marker.
        /// </summary>
        private async Task<IEnumerable<LocationTypeAdheadViewModel>> ConvertLocationHierarchyToTypeAhead()
        {
            var locations = new List<LocationTypeAdheadViewModel>();

                foreach (var item in _selectedHierarchy)
                {
                    var loc = new LocationTypeAdheadViewModel()
                    {
                        Id = item.Id,
                        Name = item.Name,
                        Lineage = item.Lineage,
                        Active = item.Active,
                        IsContainer = item.IsContainer,
                        Barcode = item.Barcode,
                        CanStoreHere = item.CanStoreHere,
                        Count = GetItemCount(item.Id).Result
                    };

                    await SetPathAndCount(loc);

                    locations.Add(loc);
                }

                // The access check here runs on view-model ids after conversion, not on a query as
                // in AddFilterIfAccessibleOnly.
                if (_accessibleOnly && !_isAdmin && !_isOrgAdmin)
                {
                    string locationIdsString = string.Join(",", locations.Select(l => l.Id));
                    List<long> inaccessibleLocationIds = await DetectInaccessibleLocations(locationIdsString);
                    locations = locations.Where(l => !inaccessibleLocationIds.Contains(l.Id)).ToList();
                }

                // Counted after the access filter, so the marker counts only locations that
                // survived it.
                var countOfLocationsFound = locations.Count;
                // Lineage is ordered as text, so "/12/" sorts before "/9/".
                var locationContainers = locations.Where(k => k.IsContainer && k.Active).OrderBy(l => l.Lineage);
                var locationsNotContainers = locations.Where(k => !k.IsContainer && k.Active)?.OrderBy(l => l.Lineage);
                var inActiveLocations = locations.Where(k => !k.Active)?.OrderBy(l => l.Lineage);

                var allLocations = new List<LocationTypeAdheadViewModel>();
                allLocations.AddRange(locationContainers.ToList());
                allLocations.AddRange(locationsNotContainers.ToList());
                allLocations.AddRange(inActiveLocations.ToList());

                allLocations = AddMoreLocationsFoundThanDisplayedNotificationIfNecessary(allLocations, countOfLocationsFound);

                return allLocations;

        }

        /// <summary>
        /// For Lineage "/12/45/", blank segments are removed, ids 12 and 45 are looked up, and Path
        /// becomes their names joined by '/', such as "Warehouse/Shelf A". Single requires every
        /// lineage id to exist in Locations.
        /// </summary>
        private async Task SetPathAndCount(LocationTypeAdheadViewModel vm)
        {
            using (var db = dbFactory())
            {
                List<string> lineage = vm.Lineage.Split('/').ToList();

                lineage.RemoveAll(string.IsNullOrWhiteSpace);

                string path = string.Empty;

                foreach (var locationId in lineage.Select(i => Convert.ToInt64(i)))
                {
                    // One query per ancestor, so deeper locations cost more lookups.
                    var location = db.Locations.Single(i => i.Id == locationId);

                    path += location.Name + "/";
                }

                vm.Path = path.TrimEnd('/');

                vm.Count = await GetItemCount(vm.Id);
            }
        }

        /// <summary>
        /// Intermediate projection pairing a location id with the string segments of its lineage.
        /// </summary>
        private class LocationWithParents
        {
            public long Id { get; set; }
            public IEnumerable<string> ParentIds { get; set; }
        }
    }
}
