using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Permissions;
using Microsoft.EntityFrameworkCore;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Helpers
{
    /// <summary>
    /// The office, filter and access lookups behind the barcode scan (GetItemsByBarcodeParam).
    /// </summary>
    public partial class ItemHelper
    {
        /// <summary>
        /// The scan message for a match in an office the user cannot list.
        /// </summary>
        public const string GenericItemAvailableOffice = "_ITEM_ is available in _OFFICE_.";

        /// <summary>
        /// The office the user is working in. Throws when no office has the id.
        /// </summary>
        public async Task<Office> GetUserCurrentOffice(long officeId)
        {
            using (var db = dbFactory())
            {
                return await db.Offices.AsNoTracking().SingleAsync(o => o.Id == officeId);
            }
        }

        /// <summary>
        /// The office conditions that a scan adds to its barcode match. compositeFilter: items of the
        /// endpoint office that are not checked out; notInOffice: all the others (other offices, and
        /// the endpoint office's checked-out items); restricted: items outside the endpoint office;
        /// barcodes (only with checkLastLocation, else matching all): items whose last location is
        /// not in another office of the organization. The barcode itself is matched by the caller.
        /// </summary>
        public (FilterDefinition<BsonDocument> compositeFilter, FilterDefinition<BsonDocument> notInOffice, FilterDefinition<BsonDocument> restricted, FilterDefinition<BsonDocument> barcodes)
            GetExtraBarcodeFilter(long orgId, long barcodeEndpoint, string barcode, bool checkLastLocation = false)
        {
            var builder = Builders<BsonDocument>.Filter;
            var barcodes = builder.Empty;
            if (checkLastLocation)
            {
                SetOfficeLocations(orgId);
                var otherOfficesLocations = officeLocations.Values.Where(l => l.OfficeId != barcodeEndpoint).Select(l => l.Id);
                barcodes = builder.Nin("LastLocationId", otherOfficesLocations);
            }

            var inOffice = builder.Eq("CurrentOfficeId", barcodeEndpoint) & builder.Ne("StatusId", statusHelper.Out);
            var notInOffice = builder.Ne("CurrentOfficeId", barcodeEndpoint) | builder.Eq("StatusId", statusHelper.Out);
            return (inOffice, notInOffice, builder.Ne("CurrentOfficeId", barcodeEndpoint), barcodes);
        }

        /// <summary>
        /// Keeps the items in other offices that the user may list (HasUserAccessToItemInDifferentOffice).
        /// </summary>
        public async Task<List<ItemViewModelList>> RemoveItemsWeDontHaveAccessTo(List<ItemViewModelList> items, long orgId, long userId)
        {
            var accessible = new List<ItemViewModelList>();
            foreach (var item in items)
            {
                if (await HasUserAccessToItemInDifferentOffice(item, orgId, userId))
                    accessible.Add(item);
            }
            return accessible;
        }

        /// <summary>
        /// Drops the case-level restricted item documents that the user has no List access to, so
        /// a scan never reveals them. Office access is not checked here.
        /// </summary>
        public async Task<List<BsonDocument>> RemoveItemsWeDontHaveAccessTo(List<BsonDocument> items, long orgId, long userId)
        {
            if (items.Count == 0)
                return items;

            caseLevelPermissionsHelper.PopulateBase(orgId);
            var ids = items.Select(i => i["_id"].AsInt64).ToArray();
            var restrictedIds = await caseLevelPermissionsHelper.GetRestrictedEntityIds(AccessType.List, ids, PermissionsEntityType.Item, userId);
            var hiddenIds = restrictedIds
                .Where(id => !caseLevelPermissionsHelper.HasUserCLPAccessOnModelType(new CLPEntityIdAndType(id, PermissionsEntityType.Item), userId, ModelType.Items, AccessType.List))
                .ToHashSet();
            return items.Where(i => !hiddenIds.Contains(i["_id"].AsInt64)).ToList();
        }

        /// <summary>
        /// The item's current office as a document with _id and Name; null when the office is
        /// unknown.
        /// </summary>
        public BsonDocument GetItemCurrentOffice(BsonDocument item)
        {
            var officeId = item["CurrentOfficeId"].ToInt64();
            var name = dataCache.GetOfficeName(officeId);
            return name == null ? null : new BsonDocument { { "_id", officeId }, { "Name", name } };
        }
    }
}
