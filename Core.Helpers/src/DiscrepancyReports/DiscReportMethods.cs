/*
 * Builds and reads discrepancy reports by comparing the barcodes scanned during an audit with the
 * items that the item store expects to find in a set of locations. Location trees come from SQL
 * Server hierarchyid queries. Items and cases come from MongoDB collections. Report summaries,
 * scanned barcodes and result rows live in the SQL context made by the injected factory. A report
 * is created with CreateNewDiscrepancyReport, and its scans are stored through SaveProgress or the
 * SetScannedItems methods. FinalizeReport then turns every scan, expected item and container into
 * result rows, replaces the stored results and updates the summary counts, while GetBySummaryId
 * and the listing methods read reports back with full location paths.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Core.Db;
using Core.Db.Models;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Locations;
using Microsoft.EntityFrameworkCore;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Reflection;
using System.Threading.Tasks;
using Core.Helpers.Extensions;
using Core.Db.Mongo;
using Core.Db.Helpers;

namespace Core.Helpers.DiscrepancyReports;

/// <summary>
/// Most methods open a fresh context from the factory and dispose it on return. The two
/// FinalizeReport overloads are the exception: they take a caller-owned context and leave its
/// disposal to the caller. The two dictionaries below live as long as the instance, so what one
/// call caches is reused by every later call on the same object.
/// </summary>
public class DiscReportMethods : IDiscReportMethods
{
    private readonly Func<TrackerContext> _dbFactory;
    private readonly IMapper mapper;
    private readonly IMongoFactory mongoFactory;
    private readonly ILocationHelper locationHelper;
    private readonly IMongoCollection<BsonDocument> _mongoItems;
    private readonly IMongoCollection<BsonDocument> _mongoCases;
    /// <summary>
    /// Maps a location id to the full path string that locationHelper returns. It is shared by
    /// AddFullLocationPaths and GetFullPathsAllScannedLocations. The key is the location id alone,
    /// so the first path stored for an id is returned for that id whatever orgId a later call
    /// passes.
    /// </summary>
    private readonly Dictionary<long, string> locationCache = new();
    /// <summary>
    /// Maps a primary case id to its case number, filled by AddCaseNumberToItems. Cases not found
    /// in the requested organization are never stored here, so they are looked up again for every
    /// item that refers to them.
    /// </summary>
    private readonly Dictionary<long, string> caseIdCache = new();
    /// <summary>
    /// Threshold used by CheckIfUserIsExceedingReportItemLimit. The comparison there is strictly
    /// greater than, so exactly 50000 matching items is still within the limit.
    /// </summary>
    public const long UpperLimitOfItemsToCheckForDiscrepancyReport = 50000;
    /// <summary>
    /// Written into PrimaryCaseNumber when an item's primary case can't be found under the
    /// organization being audited.
    /// </summary>
    private const string CaseIsInDifferentOrgString = "Case is in different org";

    /// <summary>
    /// Both Mongo collection handles are fetched once here, so every method on the instance queries
    /// the same "cases" and "items" collections.
    /// </summary>
    public DiscReportMethods(Func<TrackerContext> dbFactory, IMapper mapper, IMongoFactory mongoFactory, ILocationHelper locationHelper)
    {
        _dbFactory = dbFactory;
        this.mapper = mapper;
        this.locationHelper = locationHelper;
        this.mongoFactory = mongoFactory;
        _mongoCases = mongoFactory.GetCollection<BsonDocument>("cases");
        _mongoItems = mongoFactory.GetCollection<BsonDocument>("items");
    }

    /// <summary>
    /// Builds a parameter through the command itself, so the same helper works with whatever
    /// ADO.NET provider sits behind the EF connection.
    /// </summary>
    private static void AddParameter(DbCommand command, string name, object value)
    {
        DbParameter parameter = command.CreateParameter();
        parameter.ParameterName = name;
        parameter.Value = value;
        command.Parameters.Add(parameter);
    }

    /// <summary>
    /// Makes two round trips on the context's own connection. The first reads the root location's
    /// hierarchyid as text. The second casts that text back to hierarchyid and selects every active
    /// row at or below it. With containersOnly set, only container locations are returned, which is
    /// how GetContainers finds the containers under a scanned location. The connection is opened
    /// and closed around each command because a raw DbCommand does not manage the connection state
    /// itself.
    /// </summary>
    public async Task<List<LocationsAndSublocationsViewModel>> GetLocationAndSublocationsAsync(long passedRootLocationId, bool containersOnly = false)
    {
        using var db = _dbFactory();
        string sqlCommand = @"
                SELECT Hierarchy.ToString()  
                  FROM [dbo].[LocationHierarchy]
                  WHERE Id = @id;";
        // Stays empty when the id has no LocationHierarchy row. Unlike the two sibling methods,
        // this one does not return early in that case and still runs the second query.
        string hierarchyOfBaseLocation = "";
        DbConnection connection = db.Database.GetDbConnection();
        using (DbCommand command = connection.CreateCommand())
        {
            command.CommandText = sqlCommand;
            AddParameter(command, "@id", passedRootLocationId);
            connection.Open();
            using (var reader = await command.ExecuteReaderAsync())
            {
                if (reader.HasRows)
                {
                    await reader.ReadAsync();
                    hierarchyOfBaseLocation = reader[0].ToString();
                }
            }

            connection.Close();
        }

        // The containersOnly branch only appends a fixed SQL fragment, and the hierarchy value is
        // passed as a parameter. IsDescendantOf is true for the node itself, so the root location
        // is part of the result when it is active.
        string locationsView = $@"
                SELECT l.Id, Name, Barcode, LegacyBarcode, IsContainer,
                        (Select [Name] from dbo.Locations where Id = l.ParentId) ParentLocation
                    FROM [dbo].[LocationHierarchy] lh
                LEFT JOIN [dbo].[Locations] l
	                ON lh.Id = l.Id
                WHERE l.Active = 1 AND Hierarchy.IsDescendantOf(CAST(@hierarchy AS hierarchyid)) = 1
                {(containersOnly ? " AND IsContainer=1" : "")}
                ";

        List<LocationsAndSublocationsViewModel> locations = new();
        using (DbCommand command = connection.CreateCommand())
        {
            command.CommandText = locationsView;
            AddParameter(command, "@hierarchy", hierarchyOfBaseLocation);
            connection.Open();
            using (var reader = await command.ExecuteReaderAsync())
            {
                if (reader.HasRows)
                {
                    while (await reader.ReadAsync())
                    {
                        // The LEFT JOIN can yield hierarchy rows with no matching location. Their
                        // Id comes back as a database null, whose text does not parse, so such
                        // rows are skipped.
                        if (long.TryParse(reader.GetValue(0).ToString(), out long locationHierarchyId))
                        {
                            string name = reader.GetValue(1).ToString();
                            string barcode = reader.GetValue(2).ToString();
                            string legacyBarcode = reader.GetValue(3) == null ? null : reader.GetValue(3).ToString();
                            bool isContainer = Convert.ToBoolean(reader.GetValue(4));
                            string parentLocation = reader.GetValue(5) == null ? null : reader.GetValue(5).ToString();

                            var locationView = new LocationsAndSublocationsViewModel
                            {
                                Id = locationHierarchyId,
                                Name = name,
                                Barcode = barcode,
                                LegacyBarcode = legacyBarcode,
                                IsContainer = isContainer,
                                ParentLocation = parentLocation
                            };
                            locations.Add(locationView);
                        }
                    }
                }
            }

            connection.Close();
        }

        // Duplicates are removed with the project's comparer before the list is returned.
        return locations.Distinct(new DistinctLocationsAndSublocationsViewModelComparer()).ToList();
    }

    /// <summary>
    /// Returns null when the root id has no hierarchy row. Otherwise it returns the ids of the root
    /// and all of its descendants. Unlike GetLocationAndSublocationsAsync, the query applies no
    /// Active or IsContainer filter.
    /// </summary>
    public async Task<List<long>?> GetLocationAndSublocationIdsAsync(long id)
    {
        using var db = _dbFactory();
        long passedRootLocationId = id;
        string selectHierarchy = @"
                SELECT Hierarchy.ToString()  
                  FROM [dbo].[LocationHierarchy]
                  WHERE Id = @id;";
        string hierarchyOfBaseLocation = "";
        DbConnection connection = db.Database.GetDbConnection();
        using (DbCommand command = connection.CreateCommand())
        {
            command.CommandText = selectHierarchy;
            AddParameter(command, "@id", passedRootLocationId);
            connection.Open();
            using (var reader = await command.ExecuteReaderAsync())
            {
                if (reader.HasRows)
                {
                    await reader.ReadAsync();
                    hierarchyOfBaseLocation = reader[0].ToString();
                }
            }
            connection.Close();
        }
        // An empty hierarchy string means no row was found for the root, and callers treat null as
        // "no such location".
        if (string.IsNullOrWhiteSpace(hierarchyOfBaseLocation))
        {
            return null;
        }
        string selectBarcodes = @"
                SELECT l.Id, Name, Barcode
                    FROM [dbo].[LocationHierarchy] lh
                LEFT JOIN [dbo].[Locations] l
	                ON lh.Id = l.Id
                WHERE Hierarchy.IsDescendantOf(CAST(@hierarchy AS hierarchyid)) = 1
                ";

        List<long> locationIds = new List<long>();
        using (DbCommand command = connection.CreateCommand())
        {
            command.CommandText = selectBarcodes;
            AddParameter(command, "@hierarchy", hierarchyOfBaseLocation);
            connection.Open();
            using (var reader = await command.ExecuteReaderAsync())
            {
                if (reader.HasRows)
                {
                    while (await reader.ReadAsync())
                    {
                        // Ids are parsed as int and added as long. A row whose id does not parse,
                        // including the null ids from the LEFT JOIN, is left out.
                        if (int.TryParse(reader.GetValue(0).ToString(), out int locationId))
                        {
                            locationIds.Add(locationId);
                        }
                    }
                }
            }
            connection.Close();
        }

        return locationIds;
    }

    /// <summary>
    /// Thin projection over GetLocationAndSublocationsWithoutContainers. A null result, meaning an
    /// unknown root, is passed through as null rather than as an empty list.
    /// </summary>
    public async Task<List<long>?> GetLocationAndSublocationIdsWithoutContainersAsync(long id)
    {
        var locations = await GetLocationAndSublocationsWithoutContainers(id);
        return locations?.Select(x => x.Id).ToList();
    }

    /// <summary>
    /// Same root lookup as above, but the descendant query goes through EF's keyless
    /// LocationAndSublocationQuery set and is mapped with AutoMapper. It keeps only non-container
    /// locations and, unlike GetLocationAndSublocationsAsync, does not filter on Active.
    /// </summary>
    public async Task<List<LocationsAndSublocationsViewModel>?> GetLocationAndSublocationsWithoutContainers(long id)
    {
        using var db = _dbFactory();
        long passedRootLocationId = id;
        string hierarchyOfBaseLocation = string.Empty;
        string sqlCommand = @"
                SELECT Hierarchy.ToString()  
                  FROM [dbo].[LocationHierarchy]
                  WHERE Id = @id;";
        DbConnection connection = db.Database.GetDbConnection();
        using (DbCommand command = connection.CreateCommand())
        {
            command.CommandText = sqlCommand;
            AddParameter(command, "@id", passedRootLocationId);
            connection.Open();
            using (var reader = await command.ExecuteReaderAsync())
            {
                if (reader.HasRows)
                {
                    await reader.ReadAsync();
                    hierarchyOfBaseLocation = reader[0].ToString();
                }
            }

            connection.Close();
        }
        if (string.IsNullOrWhiteSpace(hierarchyOfBaseLocation))
        {
            return null;
        }
        // The {0} placeholder is filled by FromSqlRaw with a DbParameter, so the hierarchy text is
        // never spliced into the SQL.
        string sqlCommand2 = @"
                SELECT l.Id, Name, Barcode, LegacyBarcode, IsContainer,
                    (Select [Name] from dbo.Locations where Id = l.ParentId) ParentLocation
                    FROM [dbo].[LocationHierarchy] lh
                LEFT JOIN [dbo].[Locations] l
	                ON lh.Id = l.Id
                WHERE Hierarchy.IsDescendantOf(CAST({0} AS hierarchyid)) = 1 AND IsContainer=0
                ";
        var locationAndSublocations = await db.LocationAndSublocationQuery.FromSqlRaw(sqlCommand2, hierarchyOfBaseLocation).ToListAsync();

        List<LocationsAndSublocationsViewModel> locations = mapper.Map<List<LocationsAndSublocationsViewModel>>(locationAndSublocations);

        return locations.Distinct(new DistinctLocationsAndSublocationsViewModelComparer()).ToList();
    }

    public async Task CreateNewDiscrepancyReport(string name, long? locationId, long userId, long selectedOfficeId, long selectedOrganizationId)
    {
        using var db = _dbFactory();
        // locationId must have a value; the null-forgiving .Value throws InvalidOperationException
        // otherwise. New reports start neither completed nor hidden, with CreatedOn in UTC.
        var summary = new DiscrepancyReportSummary()
        {
            Name = name,
            AuditLocationId = locationId!.Value,
            CreatedOn = DateTime.UtcNow,
            CreatedById = userId,
            OfficeId = selectedOfficeId,
            OrganizationId = selectedOrganizationId,
            IsCompleted = false,
            IsHidden = false
        };
        db.DiscrepancyReportSummaries.Add(summary);
        await db.SaveChangesAsync();
    }

    /// <summary>
    /// Returns every report for the organization and office pair, optionally narrowed to the ones
    /// the user created. It is projected straight to DrSummaryViewModel in SQL through the
    /// AutoMapper configuration, with no paging.
    /// </summary>
    public async Task<ICollection<DrSummaryViewModel>> ReturnDetailedSummaries(long orgId, long officeId, long userId, bool restrictDiscrepancyReportsToOwner)
    {
        using var db = _dbFactory();
        var query = db.DiscrepancyReportSummaries.Where(s => s.OrganizationId == orgId && s.OfficeId == officeId);
        if (restrictDiscrepancyReportsToOwner)
            query = query.Where(s => s.CreatedById == userId);
        var model = await query.ProjectTo<DrSummaryViewModel>(mapper.ConfigurationProvider).ToArrayAsync();

        return model;
    }

    /// <summary>
    /// Returns the total count of matching reports together with one page of them. The discrepancy
    /// count for each report on the page is recomputed here against the current item locations in
    /// Mongo instead of being read from the stored column.
    /// </summary>
    public async Task<(int, DrSummaryViewModel[])> ReturnDetailedSummariesPaginated(long orgId, long officeId, long userId, DiscrepencyReportPageRequest request, bool restrictDiscrepancyReportsToOwner)
    {
        using var db = _dbFactory();

        // A blank OrderBy falls back to "name", and the value is lower-cased so the comparisons
        // below can use fixed lower-case keys.
        if (string.IsNullOrWhiteSpace(request.OrderBy))
            request.OrderBy = "name";

        request.OrderBy = request.OrderBy.ToLower();
        // IsHidden must equal ShowHidden, so the two views are exclusive. ShowHidden = true lists
        // only hidden reports, and false lists only visible ones.
        var query = db.DiscrepancyReportSummaries.Include(m => m.Office).Include(m => m.Organization)
            .Include(m => m.DiscrepancyReportResults).ThenInclude(m => m.Location)
            .Where(s => s.OrganizationId == orgId && s.OfficeId == officeId && s.IsHidden == request.ShowHidden);

        if (!string.IsNullOrWhiteSpace(request.SearchString))
        {
            request.SearchString = request.SearchString.ToLower();
            long requestId = 0;
            // A search of "id:42" filters by report id 42. Text such as "id:abc", whose suffix
            // does not parse, falls through to a case-insensitive match on the name containing
            // "id:abc".
            if (request.SearchString.StartsWith("id:") && long.TryParse(request.SearchString[3..], out requestId))
                query = query.Where(i => i.Id == requestId);
            else
                query = query.Where(i => i.Name.ToLower().Contains(request.SearchString));
        }

        if (restrictDiscrepancyReportsToOwner)
            query = query.Where(s => s.CreatedById == userId);

        // Counted before ordering and paging, so the total covers every page.
        var count = query.Count();

        var descStr = request.OrderByAsc ? string.Empty : "descending";

        // Three keys map to navigation names through a Dynamic LINQ string. Any other key is
        // matched case-insensitively to a public property of DiscrepancyReportSummary, and an
        // unknown one falls back to Name. For example, "createdon" resolves to the CreatedOn
        // property.
        if (request.OrderBy == "createdby")
            query = query.OrderBy("User.LastName " + descStr);
        else if (request.OrderBy == "officeid")
            query = query.OrderBy("Office.Name " + descStr);
        else if (request.OrderBy == "orgid")
            query = query.OrderBy("Organization.Name " + descStr);
        else
        {
            var orderProperty = typeof(DiscrepancyReportSummary).GetProperty(request.OrderBy, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
            query = query.OrderBy((orderProperty?.Name ?? nameof(DiscrepancyReportSummary.Name)) + " " + descStr);
        }

        BsonArray locationsArray = new();
        // PageNumber is 1-based. Page 3 with 20 items per page skips 40 rows and takes 20.
        var model = await query
            .Skip((request.PageNumber - 1) * request.ItemsPerPage).Take(request.ItemsPerPage).ToListAsync();
        // Collects each distinct SystemLocationId mentioned by the results on this page. The
        // single Mongo query below then covers all of them instead of one query per report.
        foreach (var discrepancy in model)
        {
            discrepancy.DiscrepancyReportResults?.ToList().ForEach(l =>
            {
                if (l.SystemLocationId.HasValue)
                {
                    if (!locationsArray.Contains(l.SystemLocationId.Value))
                    {
                        locationsArray.Add(l.SystemLocationId);
                    }
                }
            });
        }

        // An item counts for the organization if it was created by it or is in its custody.
        var selectedOrgFilter = Builders<BsonDocument>.Filter.Eq("CreatingOrgId", orgId) | Builders<BsonDocument>.Filter.Eq("CustodyOrgId", orgId);
        var inOneOfAuditLocationsFilter = Builders<BsonDocument>.Filter.In("LocationId", locationsArray);
        var auditLocInOrgFilter = selectedOrgFilter & inOneOfAuditLocationsFilter;

        // Only the LocationId of each matching item is projected. The list then answers "does any
        // item of this org still sit in location X".
        List<long> itemLocationIds = (await _mongoItems.Find(auditLocInOrgFilter)
            .Project(x => x["LocationId"])
            .ToListAsync()).Select(x => x.AsInt64).ToList();

        // A container result (containerNotScanned or containerWrongLocation) counts only while
        // some org item still sits in its system location and that location is active. Every other
        // result counts unless it is noError.
        foreach (var discrepancy in model)
        {
            discrepancy.NumberOfDiscrepanciesFound = discrepancy.DiscrepancyReportResults!
                .Where(m => ((m.Error == "containerNotScanned" || m.Error == "containerWrongLocation")
                    && itemLocationIds.Where(i => i == m.SystemLocationId).Any() && m.Location.Active) || m.Error != "noError" && m.Error != "containerNotScanned" && m.Error != "containerWrongLocation").Count();
        }

        // Office and Organization were eagerly included above, so their names are read from the
        // loaded entities without further queries.
        var data = model.Select(m => new DrSummaryViewModel
        {
            Id = m.Id,
            AuditLocationId = m.AuditLocationId,
            CreatedById = m.CreatedById,
            CreatedOn = m.CreatedOn,
            IsCompleted = m.IsCompleted,
            Name = m.Name,
            isHidden = m.IsHidden,
            NumberOfDiscrepanciesFound = m.NumberOfDiscrepanciesFound,
            NumberOfItemsInAuditLocations = m.NumberOfItemsInAuditLocations,
            NumberOfItemsScanned = m.NumberOfItemsScanned,
            NumberOfLocationsScanned = m.NumberOfLocationsScanned,
            OfficeId = m.OfficeId,
            OfficeName = m.Office.Name,
            OrganizationId = m.OrganizationId,
            OrganizationName = m.Organization.Name,
        }).ToArray();
        return (count, data);
    }

    /// <summary>
    /// Copies the ids into a BsonArray and builds either a $in filter on LocationId
    /// (isLookingForMatch) or an AnyNin filter on LocationId.
    /// </summary>
    public FilterDefinition<BsonDocument> CreateLocationFilter(List<long> locationIdsArray, bool isLookingForMatch)
    {
        FilterDefinition<BsonDocument>? locationsFilter;
        BsonArray requestedLocationIdsBsonFormat = new();
        foreach (var location in locationIdsArray)
        {
            requestedLocationIdsBsonFormat.Add(location);
        }
        if (isLookingForMatch)
        {
            //Check if scanned item matches to any of the requested aduit locations  
            locationsFilter = Builders<BsonDocument>.Filter.In("LocationId", requestedLocationIdsBsonFormat);
        }
        else
        {
            //Check if the scanned item DOES NOT exist in the requested aduit locations
            locationsFilter = Builders<BsonDocument>.Filter.AnyNin("LocationId", requestedLocationIdsBsonFormat);
        }

        return locationsFilter;
    }

    /// <summary>
    /// Counts Mongo items in the given locations that were created by the organization. Custody is
    /// not considered here, unlike in the other item queries in this class.
    /// </summary>
    public async Task<bool> CheckIfUserIsExceedingReportItemLimit(List<long>? locationAndSublocationIds, long orgId)
    {
        var locationsFilter = CreateLocationFilter(locationAndSublocationIds, true);
        var orgFilter = Builders<BsonDocument>.Filter.Eq("CreatingOrgId", orgId);
        var aggregateFilter = orgFilter & locationsFilter;
        var countOfItemsMatchingUserSearchCriteria = await _mongoItems.CountDocumentsAsync(aggregateFilter);
        // For example, 50001 matching items returns true, while 50000 returns false.
        bool isLimitExceeded = countOfItemsMatchingUserSearchCriteria > UpperLimitOfItemsToCheckForDiscrepancyReport;
        return isLimitExceeded;
    }

    /// <summary>
    /// Replaces the report's stored scans with the given list, then makes sure the summary's
    /// AllLocations holds the audit root and every other location that was passed in. If the
    /// summary id doesn't exist, the scans are still replaced but no locations are linked.
    /// </summary>
    public async Task SaveProgress(long summaryId, List<DiscrepancyReportScannedItemViewModel> barcodes, List<long>? otherLocations)
    {
        using var db = _dbFactory();
        // Runs on its own context and deletes the previous rows first, so this call is a full
        // replace of the stored scans, not an append.
        SetScannedItemsForReportById(barcodes, summaryId);

        var summary = await db.DiscrepancyReportSummaries.Include(s => s.AllLocations).SingleOrDefaultAsync(s => s.Id == summaryId);
        if (summary != null)
        {
            // ToList copies the caller's list, so adding the audit root here does not change
            // otherLocations.
            List<long> allScannedLocations = otherLocations == null ? new List<long>() : otherLocations.ToList();
            allScannedLocations.Add(summary.AuditLocationId);
            allScannedLocations = allScannedLocations.Distinct().ToList();

            foreach (var scannedLocation in allScannedLocations)
            {
                // Ids already linked are skipped, and ids with no Locations row are ignored
                // silently. Each new link is saved right away rather than in one batch at the end.
                if (summary.AllLocations!.Any(o => o.Id == scannedLocation) == false)
                {
                    var otherLocation = db.Locations.Find(scannedLocation);
                    if (otherLocation != null)
                    {
                        summary.AllLocations.Add(otherLocation);
                        await db.SaveChangesAsync();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the audit root plus any extra scanned locations, without duplicates. The root is
    /// read with an organization check. If no summary matches both ids, SingleOrDefaultAsync yields
    /// 0 and 0 is added as a location id.
    /// </summary>
    private async Task<List<long>> GetAllScannedLocationIds(long summaryId, List<long>? otherLocations, long orgId, TrackerContext db)
    {
        var auditRootLocationId = await db.DiscrepancyReportSummaries.Where(d => d.OrganizationId == orgId && d.Id == summaryId).Select(d => d.AuditLocationId).SingleOrDefaultAsync();
        // When otherLocations is not null, the root id is appended to the caller's own list
        // object.
        otherLocations ??= new List<long>();
        otherLocations.Add(auditRootLocationId);
        var allScannedLocationsIds = otherLocations.Distinct().ToList();
        return allScannedLocationsIds;
    }

    /// <summary>
    /// Expands each scanned location to its non-container descendants and fetches every org item
    /// (creating or custody) sitting in any of them. Items inside containers are therefore not part
    /// of this expected set; containers are handled through GetContainers.
    /// </summary>
    private async Task<List<BsonDocument>> GetItemsInLocations(List<long> allScannedLocationsIds, long orgId, TrackerContext db)
    {
        BsonArray locationsArray = new();
        foreach (long scannedLocationId in allScannedLocationsIds)
        {
            // Each location causes its own two SQL round trips. An unknown location returns null
            // and adds nothing, and overlapping subtrees add repeated ids, which $in tolerates.
            List<long>? locationIds = await GetLocationAndSublocationIdsWithoutContainersAsync(scannedLocationId);
            locationIds?.ForEach(l => locationsArray.Add(l));
        }

        var selectedOrgFilter = Builders<BsonDocument>.Filter.Eq("CreatingOrgId", orgId) | Builders<BsonDocument>.Filter.Eq("CustodyOrgId", orgId);
        var inOneOfAuditLocationsFilter = Builders<BsonDocument>.Filter.In("LocationId", locationsArray);
        var auditLocInOrgFilter = selectedOrgFilter & inOneOfAuditLocationsFilter;

        var itemsInAuditLocations = await _mongoItems.Find(auditLocInOrgFilter).ToListAsync();
        return itemsInAuditLocations;
    }

    /// <summary>
    /// Counts items of the organization (creating or custody) whose LocationId is exactly this
    /// location, without looking at sublocations.
    /// </summary>
    public async Task<long> CountItemsInLocation(long orgId, long locationId)
    {
        var selectedOrgFilter = Builders<BsonDocument>.Filter.Eq("CreatingOrgId", orgId) | Builders<BsonDocument>.Filter.Eq("CustodyOrgId", orgId);
        var byLocation = Builders<BsonDocument>.Filter.Eq("LocationId", locationId);
        var byOrgAndLocation = selectedOrgFilter & byLocation;

        return await _mongoItems.Find(byOrgAndLocation).CountDocumentsAsync();
    }

    /// <summary>
    /// Finds the active containers below every scanned location that hold at least one org item.
    /// Empty containers are not expected to be scanned and so never produce containerNotScanned.
    /// </summary>
    private async Task<List<LocationsAndSublocationsViewModel>> GetContainers(List<long> allScannedLocationsIds, long orgId)
    {
        // get containers
        List<LocationsAndSublocationsViewModel> containers = new();
        foreach (long scannedLocationId in allScannedLocationsIds)
        {
            var containersUnderLocation = await GetLocationAndSublocationsAsync(scannedLocationId, true);
            foreach (var container in containersUnderLocation)
            {
                var count = await CountItemsInLocation(orgId, container.Id);
                if (count > 0)
                {
                    containers.Add(container);
                }
            }
        }
        // A container reached from two overlapping scanned locations appears twice before this
        // step. Only the first entry for each barcode is kept.
        containers = containers.DistinctBy(k => k.Barcode).ToList();
        return containers;
    }

    /// <summary>
    /// Saves the given scans, then classifies them against the expected items and containers and
    /// replaces the report's result rows. It marks the summary completed and returns the summary,
    /// the results with full location paths, and the paths of all scanned locations. The context is
    /// supplied by the caller and is not disposed here.
    /// </summary>
    public async Task<DiscrepancyReportErrorListViewModel> FinalizeReport(
        long summaryId,
        List<DiscrepancyReportScannedItemViewModel> barcodes,
        List<long>? otherLocations,
        TrackerContext db,
        long orgId)
    {
        List<DiscrepancyReportScannedItemViewModel> receivedBarcodes = barcodes;
        // Must run first: the scanned items read back from the database a few lines below are the
        // ones this call stores, and the locations it links feed the summary's AllLocationIds.
        await SaveProgress(summaryId, barcodes, otherLocations);
        List<long> allScannedLocationsIds = await GetAllScannedLocationIds(summaryId, otherLocations, orgId, db);
        var allItemsInSelectedLocationsBson = await GetItemsInLocations(allScannedLocationsIds, orgId, db);
        // Converts the Bson items to ManualInventoryItem and fills in each item's case number.
        // Not-scanned results copy those numbers straight from the item.
        var allItemsFromSelectedLocations = await AddCaseNumberToItems(allItemsInSelectedLocationsBson, orgId);
        // Each step below issues its own queries, and nothing is filtered by the items found
        // above. A container is expected if it lies under a scanned location and holds any org
        // item.
        var containers = await GetContainers(allScannedLocationsIds, orgId);

        // look for items that were scanned
        var scannedItems = await db.DiscrepancyReportScannedItems.Where(s => s.DiscrepancyReportSummaryId == summaryId).ToListAsync();
        int numberOfDiscrepanciesFound = 0;
        // Turned off while many result objects are created. It is switched back on before the
        // summary update, because SaveChangesAsync only notices directly changed properties when
        // automatic detection is on.
        db.ChangeTracker.AutoDetectChangesEnabled = false;
        List<DiscrepancyReportResult> detectedErrors = new();
        // Status names are looked up by id for every scanned item. An item whose StatusId is
        // missing from this table makes HandleItem throw KeyNotFoundException.
        var allItemStatuses = db.Statuses.ToDictionary(s => s.Id);

        // The count is threaded through HandleItem and reassigned on each pass. Every result added
        // anywhere in this method increments it, except noError rows.
        foreach (var i in scannedItems)
        {
            numberOfDiscrepanciesFound = await HandleItem(summaryId, orgId, allItemsFromSelectedLocations, containers, scannedItems, numberOfDiscrepanciesFound, detectedErrors, i, allItemStatuses);
        }
        foreach (var expectedItem in allItemsFromSelectedLocations)
        {
            // An expected item counts as scanned if any scan matches its GUID barcode or any of
            // its extra barcodes, ignoring case. Otherwise a notScanned row is added, with the
            // item's system location and no scanned location.
            if (scannedItems.Any(si => si.Barcode.ToLower() == expectedItem.Barcode.ToString().ToLower()) == false && scannedItems.Any(sii => expectedItem.Barcodes.Any(iib => iib.ToLower() == sii.Barcode.ToLower())) == false)
            {
                DiscrepancyReportResult error = new(expectedItem.SequentialCaseId, expectedItem.SequentialOrgId, expectedItem.PrimaryCaseId, expectedItem.PrimaryCaseNumber, summaryId, expectedItem.Barcode.ToString().ToUpper(), expectedItem.Id, null, expectedItem.LocationId, "notScanned", expectedItem.Description, expectedItem.CategoryId);
                detectedErrors.Add(error);
                numberOfDiscrepanciesFound++;
            }
        }

        // track containers that have not been scanned
        foreach (var container in containers)
        {
            // A container counts as scanned when any scan matches its barcode or its legacy
            // barcode, ignoring case.
            if (!scannedItems.Any(si => si.Barcode.ToLower() == container.Barcode.ToString().ToLower()) && !scannedItems.Any(si => si.Barcode.ToLower() == container.LegacyBarcode.ToString().ToLower()))
            {
                DiscrepancyReportResult error = new(string.Empty, 0, 0, string.Empty, summaryId, container.Barcode.ToString().ToUpper(), null, null, container.Id, "containerNotScanned", null, null);
                detectedErrors.Add(error);
                numberOfDiscrepanciesFound++;
            }
        }

        //add case numbers to available errors
        detectedErrors = await AddCaseNumbersToErrorsMissingThem(detectedErrors);

        //check for current results and delete them
        var oldDiscrepancyReportResults = db.DiscrepancyReportResults.Where(x => x.DiscrepancyReportSummaryId == summaryId);
        // Old results are deleted and saved before the new ones are written, so a report can be
        // finalized again and ends up with only the latest rows.
        if (await oldDiscrepancyReportResults.AnyAsync())
        {
            db.DiscrepancyReportResults.RemoveRange(oldDiscrepancyReportResults);
            await db.SaveChangesAsync();
        }

        // Rows are bulk-inserted into the DiscrepancyReportResults table in chunks of 5000. For
        // example, 12000 results go in as 5000, 5000 and 2000.
        foreach (var splitErrors in detectedErrors.Split(5000))
            db.BulkInsert<DiscrepancyReportResult>("DiscrepancyReportResults", splitErrors);
        db.ChangeTracker.AutoDetectChangesEnabled = true;

        // The summary is loaded after the inserts, and UpdateReportSummaryWithFinalResults changes
        // the tracked entity in place. That is why the SaveChangesAsync that follows persists the
        // counts.
        var summary = db.DiscrepancyReportSummaries.Where(s => s.Id == summaryId).Single();
        summary = UpdateReportSummaryWithFinalResults(summary, allItemsFromSelectedLocations, scannedItems, numberOfDiscrepanciesFound);
        await db.SaveChangesAsync();

        var listOfResults = detectedErrors.Where(r => r.Error != "noError").ToList();

        // Read back from the database rather than built from the objects in memory, so navigation
        // names come from the current rows.
        var summaryViewModel = await db.DiscrepancyReportSummaries
            .Where(s => s.Id == summaryId)
            .Select(s => new DrSummaryViewModel
            {
                Id = s.Id,
                Name = s.Name,
                AuditLocationId = s.AuditLocationId,
                AuditLocationName = s.Location.Name,
                AllLocationIds = s.AllLocations.Select(o => o.Id).Distinct().ToList(),
                CreatedOn = s.CreatedOn,
                CreatedById = s.CreatedById,
                CreatedByName = s.User.FirstName + s.User.LastName,
                OfficeId = s.OfficeId,
                OfficeName = s.Office.Name,
                OrganizationId = s.OrganizationId,
                OrganizationName = s.Organization.Name,
                IsCompleted = s.IsCompleted,
                isHidden = s.IsHidden,
                NumberOfItemsInAuditLocations = s.NumberOfItemsInAuditLocations,
                NumberOfLocationsScanned = s.NumberOfLocationsScanned,
                NumberOfItemsScanned = s.NumberOfItemsScanned,
                NumberOfDiscrepanciesFound = s.NumberOfDiscrepanciesFound
            }).SingleOrDefaultAsync();

        // Results are read back with their ids as stored. Location names here are plain names
        // until AddFullLocationPaths replaces them with full paths.
        var errorsWithoutFullLocation = await db.DiscrepancyReportResults.Where(e => e.DiscrepancyReportSummaryId == summaryId)
            .Select(e => new DrErrorViewModel
            {
                Id = e.Id,
                SequentialCaseId = e.SequentialCaseId,
                SequentialOrgId = e.SequentialOrgId,
                PrimaryCaseId = e.PrimaryCaseId,
                PrimaryCaseNumber = e.PrimaryCaseNumber,
                DiscrepancyReportSummaryId = e.DiscrepancyReportSummaryId,
                ScannedBarcode = e.ScannedBarcode,
                ItemId = e.ItemId,
                ScannedLocationId = e.ScannedLocationId,
                ScannedLocationName = e.ScannedLocation.Name,
                SystemLocationId = e.SystemLocationId,
                SystemLocationName = e.Location.Name,
                Error = e.Error,
                Note = e.Note,
                CategoryId = e.CategoryId,
                CategoryName = e.Category == null ? string.Empty : e.Category.Name,
                Description = e.Description,
            }).ToListAsync();

        // Full location paths come from locationHelper. The audit root is resolved directly, while
        // result and scanned locations go through the shared locationCache.
        summaryViewModel.AuditLocationName = await locationHelper.GetFullLocation(summaryViewModel.AuditLocationId, orgId);
        List<DrErrorViewModel> errorsDto = await AddFullLocationPaths(errorsWithoutFullLocation, orgId);
        List<string> locationsScanned = await GetFullPathsAllScannedLocations(summaryViewModel);

        DiscrepancyReportErrorListViewModel summaryAndErrors = new()
        {
            Summary = summaryViewModel,
            Errors = errorsDto,
            LocationsScanned = locationsScanned
        };

        return summaryAndErrors;
    }

    /// <summary>
    /// Works the same way as the overload above, but saves no new scans and classifies the ones
    /// already stored for the report. Results are written with AddRange and SaveChangesAsync per
    /// chunk instead of bulk insert, so EF assigns their ids.
    /// </summary>
    public async Task<DiscrepancyReportErrorListViewModel> FinalizeReport(
        long summaryId, List<long>? otherLocations, TrackerContext db, long orgId)
    {
        // GetAllScannedLocationIds appends the audit root to otherLocations when a list is given,
        // so the caller's list changes.
        List<long> allScannedLocationsIds = await GetAllScannedLocationIds(summaryId, otherLocations, orgId, db);
        var allItemsInSelectedLocationsBson = await GetItemsInLocations(allScannedLocationsIds, orgId, db);
        var allItemsFromSelectedLocations = await AddCaseNumberToItems(allItemsInSelectedLocationsBson, orgId);
        var containers = await GetContainers(allScannedLocationsIds, orgId);

        // look for items that were scanned
        var scannedItems = await db.DiscrepancyReportScannedItems.Where(s => s.DiscrepancyReportSummaryId == summaryId).ToListAsync();
        int numberOfDiscrepanciesFound = 0;
        // AddRange marks the new entities as Added explicitly, so they are still inserted while
        // automatic change detection is off.
        db.ChangeTracker.AutoDetectChangesEnabled = false;
        List<DiscrepancyReportResult> detectedErrors = new();
        var allItemStatuses = db.Statuses.ToDictionary(s => s.Id);
        foreach (var i in scannedItems)
        {
            numberOfDiscrepanciesFound = await HandleItem(summaryId, orgId, allItemsFromSelectedLocations, containers, scannedItems, numberOfDiscrepanciesFound, detectedErrors, i, allItemStatuses);
        }
        foreach (var expectedItem in allItemsFromSelectedLocations)
        {
            if (scannedItems.Any(si => si.Barcode.ToLower() == expectedItem.Barcode.ToString().ToLower()) == false && scannedItems.Any(sii => expectedItem.Barcodes.Any(iib => iib.ToLower() == sii.Barcode.ToLower())) == false)
            {
                DiscrepancyReportResult error = new(expectedItem.SequentialCaseId, expectedItem.SequentialOrgId, expectedItem.PrimaryCaseId, expectedItem.PrimaryCaseNumber, summaryId, expectedItem.Barcode.ToString().ToUpper(), expectedItem.Id, null, expectedItem.LocationId, "notScanned", expectedItem.Description, expectedItem.CategoryId);
                detectedErrors.Add(error);
                numberOfDiscrepanciesFound++;
            }
        }

        // Containers whose barcode and legacy barcode both appear in no scan become
        // containerNotScanned rows pointing at the container's own location id.
        foreach (var container in containers)
        {
            if (!scannedItems.Any(si => si.Barcode.ToLower() == container.Barcode.ToString().ToLower()) && !scannedItems.Any(si => si.Barcode.ToLower() == container.LegacyBarcode.ToString().ToLower()))
            {
                DiscrepancyReportResult error = new(string.Empty, 0, 0, string.Empty, summaryId, container.Barcode.ToString().ToUpper(), null, null, container.Id, "containerNotScanned", null, null);
                detectedErrors.Add(error);
                numberOfDiscrepanciesFound++;
            }
        }

        //add case numbers to available errors
        detectedErrors = await AddCaseNumbersToErrorsMissingThem(detectedErrors);

        //check for current results and delete them
        var oldDiscrepancyReportResults = db.DiscrepancyReportResults.Where(x => x.DiscrepancyReportSummaryId == summaryId);
        // Deletes the report's previous results first, so a repeated finalize replaces the rows
        // rather than duplicating them.
        if (await oldDiscrepancyReportResults.AnyAsync())
        {
            db.DiscrepancyReportResults.RemoveRange(oldDiscrepancyReportResults);
            await db.SaveChangesAsync();
        }

        await db.SaveChangesAsync();
        // Each 5000-row chunk is saved before the next one is added.
        foreach (var split in detectedErrors.Split(5000))
        {
            db.DiscrepancyReportResults.AddRange(split);
            await db.SaveChangesAsync();
        }
        // Restored before the summary entity is changed, so the SaveChangesAsync below detects and
        // writes the new counts.
        db.ChangeTracker.AutoDetectChangesEnabled = true;

        // Single throws if the summary id does not exist.
        var summary = db.DiscrepancyReportSummaries.Where(s => s.Id == summaryId).Single();
        summary = UpdateReportSummaryWithFinalResults(summary, allItemsFromSelectedLocations, scannedItems, numberOfDiscrepanciesFound);
        await db.SaveChangesAsync();
        var listOfResults = detectedErrors.Where(r => r.Error != "noError").ToList();

        var summaryViewModel = await db.DiscrepancyReportSummaries
            .Where(s => s.Id == summaryId)
            .Select(s => new DrSummaryViewModel
            {
                Id = s.Id,
                Name = s.Name,
                AuditLocationId = s.AuditLocationId,
                AuditLocationName = s.Location.Name,
                AllLocationIds = s.AllLocations.Select(o => o.Id).Distinct().ToList(),
                CreatedOn = s.CreatedOn,
                CreatedById = s.CreatedById,
                CreatedByName = s.User.FirstName + s.User.LastName,
                OfficeId = s.OfficeId,
                OfficeName = s.Office.Name,
                OrganizationId = s.OrganizationId,
                OrganizationName = s.Organization.Name,
                IsCompleted = s.IsCompleted,
                isHidden = s.IsHidden,
                NumberOfItemsInAuditLocations = s.NumberOfItemsInAuditLocations,
                NumberOfLocationsScanned = s.NumberOfLocationsScanned,
                NumberOfItemsScanned = s.NumberOfItemsScanned,
                NumberOfDiscrepanciesFound = s.NumberOfDiscrepanciesFound
            }).SingleOrDefaultAsync();

        var errorsWithoutFullLocation = await db.DiscrepancyReportResults.Where(e => e.DiscrepancyReportSummaryId == summaryId)
            .Select(e => new DrErrorViewModel
            {
                Id = e.Id,
                SequentialCaseId = e.SequentialCaseId,
                SequentialOrgId = e.SequentialOrgId,
                PrimaryCaseId = e.PrimaryCaseId,
                PrimaryCaseNumber = e.PrimaryCaseNumber,
                DiscrepancyReportSummaryId = e.DiscrepancyReportSummaryId,
                ScannedBarcode = e.ScannedBarcode,
                ItemId = e.ItemId,
                ScannedLocationId = e.ScannedLocationId,
                ScannedLocationName = e.ScannedLocation.Name,
                SystemLocationId = e.SystemLocationId,
                SystemLocationName = e.Location.Name,
                Error = e.Error,
                Note = e.Note,
                CategoryId = e.CategoryId,
                CategoryName = e.Category == null ? string.Empty : e.Category.Name,
                Description = e.Description
            }).ToListAsync();

        summaryViewModel.AuditLocationName = await locationHelper.GetFullLocation(summaryViewModel.AuditLocationId, orgId);

        //add full paths
        List<DrErrorViewModel> errorsDto = await AddFullLocationPaths(errorsWithoutFullLocation, orgId);

        List<string> locationsScanned = await GetFullPathsAllScannedLocations(summaryViewModel);

        DiscrepancyReportErrorListViewModel summaryAndErrors = new()
        {
            Summary = summaryViewModel,
            Errors = errorsDto,
            LocationsScanned = locationsScanned
        };

        return summaryAndErrors;
    }

    /// <summary>
    /// Finds a container location by barcode. Text that parses as a GUID is matched against
    /// Barcode, and anything else against the lower-cased LegacyBarcode. Returns null when nothing
    /// matches, and more than one match makes SingleOrDefaultAsync throw.
    /// </summary>
    private async Task<Location?> IsContainerBarcode(string barcode)
    {
        bool isGuidValid = Guid.TryParse(barcode, out Guid itemBarcodeStringAsGuid);
        using var db = _dbFactory();
        // The non-GUID branch compares against the barcode as given, so it matches only when the
        // caller passes a lower-case value, as HandleItem does.
        var containerLocationEntry = isGuidValid ?
            await db.Locations.SingleOrDefaultAsync(i => i.Barcode == itemBarcodeStringAsGuid && i.IsContainer)
            : await db.Locations.SingleOrDefaultAsync(i => i.LegacyBarcode.ToLower() == barcode && i.IsContainer);
        return containerLocationEntry;
    }

    /// <summary>
    /// Classifies one scanned barcode, appends any results to detectedErrors, and returns the
    /// updated discrepancy count. Known items are sorted by status, with only Checked In going
    /// through location checks. A barcode that is not an item is checked as a container, or
    /// reported as notInSystem.
    /// </summary>
    private async Task<int> HandleItem(long summaryId, long orgId, List<ManualInventoryItem> allItemsFromSelectedLocations, List<LocationsAndSublocationsViewModel> containers,
        List<DiscrepancyReportScannedItem> scannedItems, int numberOfDiscrepanciesFound,
        List<DiscrepancyReportResult> detectedErrors, DiscrepancyReportScannedItem i,
        Dictionary<long, ItemStatus> allItemStatuses)
    {
        // The lookup tries the expected items in memory first and falls back to any org item in
        // Mongo. So an item found outside the audited locations still arrives here, not null.
        var itemDataFromDb = await GetItemFromDb(allItemsFromSelectedLocations, i.Barcode.ToLowerInvariant(), orgId);
        if (itemDataFromDb != null)
        {
            // Only these four status names add a result. An item with any other status name is
            // left out of the results, and its scan is not counted as a discrepancy.
            switch (allItemStatuses[itemDataFromDb.StatusId].Name)
            {
                case "Checked In":
                    {
                        // A barcode that is not a GUID leaves Guid.Empty here, so HandleCheckIn
                        // then matches the item only through its extra barcodes.
                        Guid.TryParse(i.Barcode, out Guid itemBarcodeStringAsGuid);
                        numberOfDiscrepanciesFound = HandleCheckIn(summaryId, allItemsFromSelectedLocations, scannedItems, numberOfDiscrepanciesFound, detectedErrors, i, itemBarcodeStringAsGuid, itemDataFromDb);
                        break;
                    }
                case "Checked Out":
                    {
                        DiscrepancyReportResult error = new(itemDataFromDb.SequentialCaseId, itemDataFromDb.SequentialOrgId, itemDataFromDb.PrimaryCaseId, itemDataFromDb.PrimaryCaseNumber, summaryId, i.Barcode, itemDataFromDb!.Id, i.LocationId, null, "checkedOut", itemDataFromDb.Description, itemDataFromDb.CategoryId);
                        detectedErrors.Add(error);
                        numberOfDiscrepanciesFound++;
                        break;
                    }
                case "Disposed":
                    {
                        DiscrepancyReportResult error = new(itemDataFromDb.SequentialCaseId, itemDataFromDb.SequentialOrgId, itemDataFromDb.PrimaryCaseId, itemDataFromDb.PrimaryCaseNumber, summaryId, i.Barcode, itemDataFromDb!.Id, i.LocationId, null, "disposed", itemDataFromDb.Description, itemDataFromDb.CategoryId);
                        detectedErrors.Add(error);
                        numberOfDiscrepanciesFound++;
                        break;
                    }
                case "Lost":
                    {
                        DiscrepancyReportResult error = new(itemDataFromDb.SequentialCaseId, itemDataFromDb.SequentialOrgId, itemDataFromDb.PrimaryCaseId, itemDataFromDb.PrimaryCaseNumber, summaryId, i.Barcode, itemDataFromDb!.Id, i.LocationId, null, "lost", itemDataFromDb.Description, itemDataFromDb.CategoryId);
                        detectedErrors.Add(error);
                        numberOfDiscrepanciesFound++;
                        break;
                    }
            }
        }
        else
        {
            //Check to see if scanned barcode is part of a valid container location
            // handle container scanned in wrong location
            var containerLocationEntry = await IsContainerBarcode(i.Barcode.ToLower());
            // Neither an item nor a container: the barcode is recorded as notInSystem at the
            // scanned location.
            if (containerLocationEntry == null)
            {
                DiscrepancyReportResult error = new("0", 0, 0, "Not in System", summaryId, i.Barcode, null, i.LocationId, null, "notInSystem", null, null);
                detectedErrors.Add(error);
                numberOfDiscrepanciesFound++;
            }
            else
            {
                // The container is flagged only if it is active and no expected container explains
                // the scan. A scan is explained when an expected container has this barcode and
                // its parent's name equals the scanned-in location name, or when an expected
                // container has this barcode as its legacy barcode.
                bool isScannedContainer = (containerLocationEntry.Active && containers.Any(j => j.Barcode.ToLower() == i.Barcode.ToLower() && j.ParentLocation!.ToLower() == i.ScannedInLocationName!.ToLower()) == false && containers.Any(j => j.LegacyBarcode!.ToLower() == i.Barcode.ToLower()) == false);
                // An empty container is not reported even when scanned in the wrong place. The
                // item count is only queried once the cheaper checks have passed.
                if (isScannedContainer)
                    isScannedContainer = await CountItemsInLocation(orgId, containerLocationEntry.Id) > 0;

                if (isScannedContainer)
                {
                    DiscrepancyReportResult error = new(string.Empty, 0, 0, string.Empty, summaryId, i.Barcode, null, i.LocationId, containerLocationEntry.Id, "containerWrongLocation", null, null);
                    detectedErrors.Add(error);
                    numberOfDiscrepanciesFound++;
                }
            }

            //handle container or not in system scanned multiple times
            int numberOfTimesBarcodeScanned = scannedItems.Where(l => l.Barcode == i.Barcode).Count();
            // Applies to non-item barcodes only, and is checked once per scan row. A barcode
            // scanned 3 times gives 3 scannedMultipleTimes rows, plus one notInSystem row per scan
            // if it is unknown.
            if (numberOfTimesBarcodeScanned > 1)
            {
                DiscrepancyReportResult errorMT = new("0", 0, 0, "Not in System", summaryId, i.Barcode, null, i.LocationId, null, "scannedMultipleTimes", null, null);
                detectedErrors.Add(errorMT);
                numberOfDiscrepanciesFound++;
            }
        }
        return numberOfDiscrepanciesFound;
    }

    /// <summary>
    /// Classifies a checked-in item. If it is expected and scanned where it is expected, the result
    /// is noError for a single scan or scannedMultipleTimes for repeats. If it is expected
    /// elsewhere, or found only outside the audited locations, the result is wrongLocation. Every
    /// result except noError increments the returned count.
    /// </summary>
    private int HandleCheckIn(long summaryId, List<ManualInventoryItem> allItemsFromSelectedLocations,
        List<DiscrepancyReportScannedItem> scannedItems, int numberOfDiscrepanciesFound,
        List<DiscrepancyReportResult> detectedErrors, DiscrepancyReportScannedItem i,
        Guid itemBarcodeStringAsGuid, ManualInventoryItem itemDataFromDb)
    {
        // The item is expected if its GUID barcode is in the expected set, or if it shares any
        // extra barcode with an expected item.
        if (allItemsFromSelectedLocations.Any(inv => inv.Barcode == itemBarcodeStringAsGuid) ||
                    allItemsFromSelectedLocations.Any(ii => itemDataFromDb!.Barcodes
                        .Any(itemFromDbBarcode => ii.Barcodes.Any(ib => ib == itemFromDbBarcode))))
        {
            // Compares the scan's location with the first expected item matched by GUID or by a
            // shared extra barcode. If no item matches here, the right side is null and the scan
            // is treated as wrongLocation.
            if (i.LocationId == allItemsFromSelectedLocations.Where(it => it.Barcode == itemBarcodeStringAsGuid || it.Barcodes.Any(extraBarcode => itemDataFromDb!.Barcodes.Contains(extraBarcode))).FirstOrDefault()?.LocationId)
            {
                // Duplicates are counted by exact barcode text. Each of the repeated scans gets
                // its own scannedMultipleTimes row, so two identical scans add 2 to the count.
                if (scannedItems.Where(l => l.Barcode == i.Barcode).Count() <= 1)
                {
                    long? locationId = null;
                    // The system location is taken from the GUID match first, then from the first
                    // expected item that holds any of this item's extra barcodes.
                    var item = allItemsFromSelectedLocations.Where(it => it.Barcode == itemBarcodeStringAsGuid).FirstOrDefault();
                    if (item != null)
                    {
                        locationId = item.LocationId;
                    }
                    else
                    {
                        // Takes the first extra barcode, in the item's own order, that an expected
                        // item also carries.
                        foreach (var extraBarcode in itemDataFromDb!.Barcodes)
                        {
                            var itemWithExtraBarcode = allItemsFromSelectedLocations.Where(x => x.Barcodes.Contains(extraBarcode)).FirstOrDefault();
                            if (itemWithExtraBarcode != null)
                            {
                                locationId = itemWithExtraBarcode.LocationId;
                                break;
                            }
                        }
                    }
                    DiscrepancyReportResult error = new(itemDataFromDb!.SequentialCaseId, itemDataFromDb.SequentialOrgId, itemDataFromDb.PrimaryCaseId, itemDataFromDb.PrimaryCaseNumber, summaryId, i.Barcode, itemDataFromDb.Id, i.LocationId, locationId, "noError", itemDataFromDb.Description, itemDataFromDb.CategoryId);
                    detectedErrors.Add(error);
                }
                else
                {
                    // Looked up by GUID only, so for an item matched through extra barcodes the
                    // system location here is null.
                    var locationId = allItemsFromSelectedLocations.Where(it => it.Barcode == itemBarcodeStringAsGuid).FirstOrDefault()
                        ?.LocationId;
                    DiscrepancyReportResult error = new(itemDataFromDb.SequentialCaseId, itemDataFromDb.SequentialOrgId, itemDataFromDb.PrimaryCaseId, itemDataFromDb.PrimaryCaseNumber, summaryId, i.Barcode, itemDataFromDb.Id, i.LocationId, locationId, "scannedMultipleTimes", itemDataFromDb.Description, itemDataFromDb.CategoryId);
                    detectedErrors.Add(error);
                    numberOfDiscrepanciesFound++;
                }
            }
            else
            {
                var locationId = allItemsFromSelectedLocations.Where(it => it.Barcode == itemBarcodeStringAsGuid).FirstOrDefault()
                    ?.LocationId;
                DiscrepancyReportResult error = new(itemDataFromDb.SequentialCaseId, itemDataFromDb.SequentialOrgId, itemDataFromDb.PrimaryCaseId, itemDataFromDb.PrimaryCaseNumber, summaryId, i.Barcode, itemDataFromDb.Id, i.LocationId, locationId, "wrongLocation", itemDataFromDb.Description, itemDataFromDb.CategoryId);
                detectedErrors.Add(error);
                numberOfDiscrepanciesFound++;
            }
        }
        else
        {
            // The item is not among the expected ones, so the location the item store records for
            // it is reported as its system location.
            var locationId = itemDataFromDb.LocationId;
            DiscrepancyReportResult error = new(itemDataFromDb.SequentialCaseId, itemDataFromDb.SequentialOrgId, itemDataFromDb.PrimaryCaseId, itemDataFromDb.PrimaryCaseNumber, summaryId, i.Barcode, itemDataFromDb.Id, i.LocationId, locationId, "wrongLocation", itemDataFromDb.Description, itemDataFromDb.CategoryId);
            detectedErrors.Add(error);
            numberOfDiscrepanciesFound++;
        }

        return numberOfDiscrepanciesFound;
    }

    /// <summary>
    /// Sets the summary's completion flag and counts on the tracked entity that is passed in and
    /// returns the same object. The caller still has to save.
    /// </summary>
    public DiscrepancyReportSummary UpdateReportSummaryWithFinalResults(DiscrepancyReportSummary summary,
        List<ManualInventoryItem> itemsInAuditInventory, List<DiscrepancyReportScannedItem> scannedItems, int numberOfDiscrepanciesFound)
    {
        summary.IsCompleted = true;
        // Items without a LocationId are left out of the expected total.
        summary.NumberOfItemsInAuditLocations = itemsInAuditInventory.Where(i => i.LocationId.HasValue).Count();
        // Counts distinct scan locations, with null counted as one value. Scans at locations 5, 5
        // and 7 give 2 locations scanned and 3 items scanned.
        summary.NumberOfLocationsScanned = scannedItems.Select(i => i.LocationId).Distinct().Count();
        summary.NumberOfItemsScanned = scannedItems.Count();
        summary.NumberOfDiscrepanciesFound = numberOfDiscrepanciesFound;

        return summary;
    }

    /// <summary>
    /// Replaces every stored scan for the report: the view models are mapped to entities, old rows
    /// are removed by raw SQL, and the new rows are bulk-inserted into the table named after the
    /// context property.
    /// </summary>
    public void SetScannedItemsForReportById(List<DiscrepancyReportScannedItemViewModel> receivedBarcodes, long reportSummaryId)
    {
        using var db = _dbFactory();
        string tableName = nameof(TrackerContext.DiscrepancyReportScannedItems);
        List<DiscrepancyReportScannedItem> itemsToStore = new();
        foreach (var barcodeNumber in receivedBarcodes)
        {
            var itemToAdd = mapper.Map<DiscrepancyReportScannedItemViewModel, DiscrepancyReportScannedItem>(barcodeNumber);
            itemsToStore.Add(itemToAdd);
        }
        // The delete uses its own context and connection. The scan rows take their report link
        // from the mapped view models, since reportSummaryId is used only for the delete.
        DeleteScannedItemsForOneReport(reportSummaryId);
        db.BulkInsert<DiscrepancyReportScannedItem>(tableName, itemsToStore);
    }

    /// <summary>
    /// Maps and bulk-inserts like SetScannedItemsForReportById. Unlike that method, nothing is
    /// deleted first, so repeated calls add to the rows already stored.
    /// </summary>
    public void SetScannedItemsForReportByIdChunk(List<DiscrepancyReportScannedItemViewModel> receivedBarcodes, long reportSummaryId)
    {
        using var db = _dbFactory();
        string tableName = nameof(TrackerContext.DiscrepancyReportScannedItems);
        List<DiscrepancyReportScannedItem> itemsToStore = new();
        foreach (var barcodeNumber in receivedBarcodes)
        {
            var itemToAdd = mapper.Map<DiscrepancyReportScannedItemViewModel, DiscrepancyReportScannedItem>(barcodeNumber);
            itemsToStore.Add(itemToAdd);
        }

        db.BulkInsert<DiscrepancyReportScannedItem>(tableName, itemsToStore);
    }

    /// <summary>
    /// Deletes all scanned-barcode rows for one report in one parameterized statement,
    /// synchronously, opening and closing the context's connection itself.
    /// </summary>
    public void DeleteScannedItemsForOneReport(long reportSummaryId)
    {
        using var db = _dbFactory();
        using (DbCommand command = db.Database.GetDbConnection().CreateCommand())
        {
            command.Connection.Open();
            command.CommandText = @"
                        DELETE
                        FROM [dbo].[DiscrepancyReportScannedItems]
                        WHERE DiscrepancyReportSummaryId = @reportSummaryId;";
            AddParameter(command, "@reportSummaryId", reportSummaryId);
            command.ExecuteNonQuery();
            command.Connection.Close();
        }
    }

    /// <summary>
    /// Finds an item by scanned barcode. It searches the expected items in memory first, then falls
    /// back to the org's items in Mongo (creating or custody). A text barcode is compared exactly
    /// against Barcodes in memory, but against the ValueLC field in Mongo. Returns null when
    /// neither finds a match.
    /// </summary>
    public async Task<ManualInventoryItem> GetItemFromDb(List<ManualInventoryItem> allItemsInSelectedLocations, string barcode, long orgId)
    {
        bool isGuidValid = Guid.TryParse(barcode, out Guid barcodeGuid);
        // With a GUID, either the primary barcode or an extra barcode can match; with plain text,
        // only the extra barcodes can.
        ManualInventoryItem? foundItem = isGuidValid
            ? allItemsInSelectedLocations.FirstOrDefault(i => i.Barcode == barcodeGuid || i.Barcodes.Contains(barcode))
            : allItemsInSelectedLocations.FirstOrDefault(i => i.Barcodes.Contains(barcode));

        if (foundItem != null)
        {
            return foundItem;
        }

        var selectedOrgFilter = Builders<BsonDocument>.Filter.Eq("CreatingOrgId", orgId)
            | Builders<BsonDocument>.Filter.Eq("CustodyOrgId", orgId);
        var byGuid = Builders<BsonDocument>.Filter.Eq("Barcode", barcodeGuid);
        // Matches the ValueLC field inside the Barcodes array. HandleItem passes the scan already
        // lower-cased, which suits that comparison.
        var byString = Builders<BsonDocument>.Filter.Eq("Barcodes.ValueLC", barcode);
        var itemBarcodeFilter = isGuidValid
            ? byGuid | byString
            : byString;

        var foundInDbItem = await _mongoItems.Find(itemBarcodeFilter & selectedOrgFilter).FirstOrDefaultAsync();

        // The Bson document is mapped to ManualInventoryItem. The case number is not filled in on
        // this path.
        return foundInDbItem == null ? null : mapper.Map<ManualInventoryItem>(foundInDbItem);
    }

    /// <summary>
    /// Replaces the plain location names in each result with full paths, changing the list in place
    /// and returning the same list. Each distinct location id is resolved through locationHelper at
    /// most once per instance.
    /// </summary>
    public async Task<List<DrErrorViewModel>> AddFullLocationPaths(List<DrErrorViewModel> listOfErrors, long orgId)
    {
        foreach (DrErrorViewModel e in listOfErrors)
        {
            if (e.ScannedLocationId.HasValue)
            {
                // Dictionary.Add after a failed TryGetValue cannot hit a duplicate key here,
                // because nothing else adds to the cache between those two steps.
                if (!locationCache.TryGetValue(e.ScannedLocationId.Value, out string? fullLocation))
                {
                    fullLocation = await locationHelper.GetFullLocation(e.ScannedLocationId.Value, orgId);
                    locationCache.Add(e.ScannedLocationId.Value, fullLocation);
                }

                e.ScannedLocationName = fullLocation;
            }

            if (e.SystemLocationId.HasValue)
            {
                if (!locationCache.TryGetValue(e.SystemLocationId.Value, out string? fullLocation))
                {
                    fullLocation = await locationHelper.GetFullLocation(e.SystemLocationId.Value, orgId);
                    locationCache.Add(e.SystemLocationId.Value, fullLocation);
                }
                e.SystemLocationName = fullLocation;
            }
        }
        return listOfErrors;
    }

    /// <summary>
    /// Returns one full path per distinct id in AllLocationIds, in that order. Paths are resolved
    /// with the summary's own OrganizationId and cached in the shared locationCache.
    /// </summary>
    public async Task<List<string>> GetFullPathsAllScannedLocations(DrSummaryViewModel summaryViewModel)
    {
        List<string> locationsScanned = new();
        foreach (long locationId in summaryViewModel.AllLocationIds.Distinct())
        {
            if (!locationCache.TryGetValue(locationId, out string? locationFullPath))
            {
                locationFullPath = await locationHelper.GetFullLocation(locationId, summaryViewModel.OrganizationId);
                locationCache.Add(locationId, locationFullPath);
            }
            locationsScanned.Add(locationFullPath);

        }
        return locationsScanned;
    }

    /// <summary>
    /// Decides how many items an export job returns. "All" returns the full count. Percentage takes
    /// the floor of count × percent / 100. A quantity is capped at the full count.
    /// </summary>
    public long GetCountOfItemsToReturnForSearch(long countOfItemsMatchingUserSearchCriteria, ExportJob exportJob)
    {
        bool requestIsNotASubset = (exportJob.SubsetTypeSelection == (int)SubsetTypeEnum.All);

        if (requestIsNotASubset)
        {
            return countOfItemsMatchingUserSearchCriteria;
        }

        bool requestIsASubsetBasedOnPercentage = (exportJob.SubsetTypeSelection == (int)SubsetTypeEnum.Percentage);
        long subsetAmountFromJob = exportJob.QuantityOrPercentageOfItems;

        if (requestIsASubsetBasedOnPercentage)
        {
            // A percentage outside 1 to 100, including 0, is treated as 100.
            subsetAmountFromJob = 1 <= subsetAmountFromJob && subsetAmountFromJob <= 100 ? subsetAmountFromJob : 100;
            // For example, 250 items at 10 percent gives Math.Floor(25.0) = 25, and 7 items at 50
            // percent gives Math.Floor(3.5) = 3.
            var amountBasedOffPercentage = Math.Floor(countOfItemsMatchingUserSearchCriteria * (double)subsetAmountFromJob / 100.0);
            return (long)amountBasedOffPercentage;
        }

        // For a quantity of 100 against 250 matches, 100 is returned. A quantity of 400 against
        // 250 matches returns 250.
        bool requestedCountIsLessThanActualCount = (countOfItemsMatchingUserSearchCriteria > subsetAmountFromJob);

        if (requestedCountIsLessThanActualCount)
        {
            return subsetAmountFromJob;
        }

        return countOfItemsMatchingUserSearchCriteria;
    }

    /// <summary>
    /// Maps the Bson items to ManualInventoryItem and sets each one's PrimaryCaseNumber. The case
    /// must exist in the given organization; otherwise the item gets the fixed "different org"
    /// text.
    /// </summary>
    private async Task<List<ManualInventoryItem>> AddCaseNumberToItems(List<BsonDocument> itemsWithoutCaseNumber, long orgId)
    {
        var items = mapper.Map<List<ManualInventoryItem>>(itemsWithoutCaseNumber);
        foreach (var item in items)
        {
            // Found case numbers are cached by case id for the instance's lifetime, so later items
            // and later reports with the same case skip the Mongo query.
            if (!caseIdCache.TryGetValue(item.PrimaryCaseId, out string caseNumber))
            {
                var selectedOrgFilter = Builders<BsonDocument>.Filter.Eq("OrganizationId", orgId) &
                    Builders<BsonDocument>.Filter.Eq("_id", item.PrimaryCaseId);

                var caseBson = await _mongoCases.Find(selectedOrgFilter).SingleOrDefaultAsync();
                // The fallback text is not cached, so every item pointing at a case outside the
                // org queries Mongo again.
                if (caseBson == null)
                {
                    item.PrimaryCaseNumber = CaseIsInDifferentOrgString;
                    continue;
                }
                caseNumber = caseBson.GetValue("CaseNumber").AsString;
                caseIdCache.Add(item.PrimaryCaseId, caseNumber);
            }
            item.PrimaryCaseNumber = caseNumber;
        }

        return items;
    }

    /// <summary>
    /// Fills in case numbers only for results whose PrimaryCaseNumber is null and whose
    /// PrimaryCaseId is not 0. It uses one $in query over the cases collection with no organization
    /// filter. Results still missing a case after the query get an empty string. The same list is
    /// updated in place and returned.
    /// </summary>
    public async Task<List<DiscrepancyReportResult>> AddCaseNumbersToErrorsMissingThem(List<DiscrepancyReportResult> detectedErrors)
    {
        // Container and notInSystem rows already carry a non-null case number and case id 0, and
        // expected items got theirs from AddCaseNumberToItems, so both are skipped here.
        var uniqueCaseIds = detectedErrors
            .Where(e => e.PrimaryCaseNumber == null && e.PrimaryCaseId != 0)
            .Select(e => e.PrimaryCaseId)
            .Distinct()
            .ToList();

        // With no ids to look up, the $in list is empty, the query returns nothing, and the loop
        // below changes nothing.
        var missingCaseIdsFilter = Builders<BsonDocument>.Filter.In("_id", uniqueCaseIds);
        var missingIdCases = await _mongoCases.Find(missingCaseIdsFilter).ToListAsync();

        Dictionary<long, string> caseIds = missingIdCases.ToDictionary(x => x.GetValue("_id").AsInt64, i => i.GetValue("CaseNumber").AsString);
        foreach (var e in detectedErrors)
        {
            if (e.PrimaryCaseNumber == null && e.PrimaryCaseId != 0)
            {
                if (caseIds.TryGetValue(e.PrimaryCaseId, out string? caseNumber))
                {
                    e.PrimaryCaseNumber = caseNumber;
                    continue;
                }
                // An empty string marks the case as looked up and not found. It also keeps the row
                // from matching the null check on a later pass.
                e.PrimaryCaseNumber = "";
            }
        }
        return detectedErrors;
    }

    /// <summary>
    /// Loads a stored report with its results for display. Unlike FinalizeReport, it attaches item
    /// tags and does not recompute anything. The summary must belong to orgId.
    /// </summary>
    public async Task<DiscrepancyReportErrorListViewModel> GetBySummaryId(long summaryId, long orgId, long userId, bool restrictDiscrepancyReportsToOwner)
    {
        using var db = _dbFactory();

        // Filtering by both id and organization means a report from another org looks the same as
        // one that does not exist.
        var summaryViewModel = await db.DiscrepancyReportSummaries
            .Where(s => s.Id == summaryId && s.OrganizationId == orgId)
            .Select(s => new DrSummaryViewModel
            {
                Id = s.Id,
                Name = s.Name,
                AuditLocationId = s.AuditLocationId,
                AuditLocationName = s.Location.Name,
                AllLocationIds = s.AllLocations.Select(o => o.Id).Distinct().ToList(),
                CreatedOn = s.CreatedOn,
                CreatedById = s.CreatedById,
                CreatedByName = s.User.FirstName + s.User.LastName,
                OfficeId = s.OfficeId,
                OfficeName = s.Office.Name,
                OrganizationId = s.OrganizationId,
                OrganizationName = s.Organization.Name,
                IsCompleted = s.IsCompleted,
                isHidden = s.IsHidden,
                NumberOfItemsInAuditLocations = s.NumberOfItemsInAuditLocations,
                NumberOfLocationsScanned = s.NumberOfLocationsScanned,
                NumberOfItemsScanned = s.NumberOfItemsScanned,
                NumberOfDiscrepanciesFound = s.NumberOfDiscrepanciesFound
            }).SingleOrDefaultAsync();

        // Missing reports and reports hidden by the owner restriction both throw the same
        // NotFoundException, so callers cannot tell the two apart.
        if (summaryViewModel == null)
        {
            throw new NotFoundException();
        }

        if (restrictDiscrepancyReportsToOwner && summaryViewModel.CreatedById != userId)
        {
            throw new NotFoundException();
        }

        var errorsWithoutFullLocation = await db.DiscrepancyReportResults.Where(e => e.DiscrepancyReportSummaryId == summaryId)
            .Select(e => new DrErrorViewModel
            {
                Id = e.Id,
                SequentialCaseId = e.SequentialCaseId,
                SequentialOrgId = e.SequentialOrgId,
                PrimaryCaseId = e.PrimaryCaseId,
                PrimaryCaseNumber = e.PrimaryCaseNumber,
                DiscrepancyReportSummaryId = e.DiscrepancyReportSummaryId,
                ScannedBarcode = e.ScannedBarcode,
                ItemId = e.ItemId,
                ScannedLocationId = e.ScannedLocationId,
                ScannedLocationName = e.ScannedLocation.Name,
                SystemLocationId = e.SystemLocationId,
                SystemLocationName = e.Location.Name,
                Error = e.Error,
                Note = e.Note,
                CategoryId = e.CategoryId,
                CategoryName = e.Category == null ? string.Empty : e.Category.Name,
                Description = e.Description
            }).ToListAsync();

        summaryViewModel.AuditLocationName = await locationHelper.GetFullLocation(summaryViewModel.AuditLocationId, orgId);
        // Must run before the return, because tags are set on the same result objects that become
        // the Errors list.
        await SetErrorTags(errorsWithoutFullLocation);

        //add full paths
        await AddFullLocationPaths(errorsWithoutFullLocation, orgId);

        List<string> locationsScanned = await GetFullPathsAllScannedLocations(summaryViewModel);

        DiscrepancyReportErrorListViewModel summaryAndErrors = new()
        {
            Summary = summaryViewModel,
            Errors = errorsWithoutFullLocation,
            LocationsScanned = locationsScanned
        };

        return summaryAndErrors;
    }

    /// <summary>
    /// Copies the current tags of each referenced Mongo item onto every result row for that item.
    /// Rows without an ItemId, and items no longer in Mongo, keep their tags unset.
    /// </summary>
    private async Task SetErrorTags(List<DrErrorViewModel> errors)
    {
        // Grouping by ItemId means one Mongo lookup per distinct item. An item reported both as
        // scanned twice and as wrong location is fetched once.
        foreach (var errorGroup in errors.GroupBy(x => x.ItemId))
        {
            if (!errorGroup.First().ItemId.HasValue)
            {
                continue;
            }
            var byItemId = Builders<BsonDocument>.Filter.Eq("_id", errorGroup.First().ItemId);
            var foundInDbItem = await _mongoItems.Find(byItemId).FirstOrDefaultAsync();
            if (foundInDbItem == null)
            {
                continue;
            }
            // One tag list is built per item, and the same list instance is assigned to every
            // result in the group.
            List<TagViewModel> tags = ViewModelConverterHelpers.GetTagViewModels(foundInDbItem, mapper);
            foreach (var error in errorGroup)
            {
                error.Tags = tags;
            }
        }
    }
}
