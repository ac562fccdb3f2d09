using Core.Db.Mongo;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Permissions;
using Core.Helpers.Querying.Mongo.MongoQueryTypes;
using Core.Helpers.Querying.NestedFilters;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo;

/// <summary>
/// Queries item history documents, where each entry holds a snapshot of the item under the Item
/// property.
/// </summary>
public class ItemHistoryMongoQueryBuilder : MongoQueryBuilderBase<ItemHistoryMongo>
{
    private const string ItemPrefix = MongoConstants.ItemHistoryItem + ".";
    private long _userId = -1;

    public ItemHistoryMongoQueryBuilder(INestedFilterBuilder nestedFilterBuilder,
        IMongoQueryTypesBuilder mongoQueryTypesBuilder, IPermissionsHelper permissionsHelper)
        : base(nestedFilterBuilder, mongoQueryTypesBuilder, permissionsHelper)
    {
        // Snapshot fields resolve to the same types as in live item searches.
        SetHistoryPropertyTypes<ItemHistory>();
    }

    public override void SetUserId(long userId)
    {
        _userId = userId;
    }

    protected override long UserId => _userId;

    /// <summary>
    /// Timestamp and history user live at the top of the history document; all other fields sit
    /// under the Item prefix, text fields in their lower-case copies.
    /// </summary>
    protected override string StaticFieldName(StaticField searchField)
    {
        var fieldName = searchField.FieldName;
        if (fieldName == MongoConstants.ItemHistoryTimeStamp || fieldName == MongoConstants.ItemHistoryHistoryUserId)
        {
            return fieldName;
        }

        if (fieldName == null) return string.Empty;
        return ItemPrefix + (ItemMongoQueryBuilder.LowerCaseFields.TryGetValue(fieldName, out var lc) ? lc : fieldName);
    }

    protected override string IdFieldName()
    {
        return MongoConstants.ItemHistoryItemId;
    }

    /// <summary>
    /// No index of the history collection is known to the searches, so no hint is given.
    /// </summary>
    protected override string GetHint(IEnumerable<StaticField> staticFields)
    {
        return string.Empty;
    }

    /// <summary>
    /// Only entries with a positive history user; the organization is pinned when one is selected
    /// or when no office or org filter was added.
    /// </summary>
    protected override FilterDefinition<BsonDocument> InitialFilterDefinition(ICollection<long> peopleIds, long selectedOrgId,
        string clientDate, string clientTz, long timezoneOffset)
    {
        var builder = Builders<BsonDocument>.Filter;
        var mainFilter = builder.Gt(MongoConstants.ItemHistoryHistoryUserId, 0);
        if (peopleIds is { Count: > 0 })
        {
            mainFilter &= builder.In(MongoConstants.ItemHistoryPeopleIds, peopleIds);
        }

        var hasOrg = OfficesOrgsFilterDefinition(ref mainFilter, true, selectedOrgId, MongoConstants.ItemHistoryItem);
        if (selectedOrgId > 0 || !hasOrg)
        {
            mainFilter &= builder.Eq(MongoConstants.ItemHistoryCreatingOrgId, selectedOrgId) |
                          builder.AnyEq(ItemPrefix + MongoConstants.ItemSharedOrgIds, selectedOrgId);
        }

        return mainFilter;
    }

    /// <summary>
    /// Office and custody org are prefixed with Item by the base; the originating org is not.
    /// </summary>
    protected override string OfficeFilterField => MongoConstants.ItemCurrentOfficeId;
    protected override string CustodyOrgFilterField => MongoConstants.ItemCustodyOrgId;
    protected override string FromOrgFilterField => MongoConstants.ItemHistoryCreatingOrgId;
}
