using Core.Db.Mongo;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Permissions;
using Core.Helpers.Querying.Mongo.MongoQueryTypes;
using Core.Helpers.Querying.NestedFilters;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo;

/// <summary>
/// Queries live item documents, where item fields sit at the top level of each document.
/// </summary>
public class ItemMongoQueryBuilder : MongoQueryBuilderBase<ItemViewModel>
{
    /// <summary>
    /// Text fields searched in their lower-case copies, which the LC indexes cover.
    /// </summary>
    internal static readonly Dictionary<string, string> LowerCaseFields = new Dictionary<string, string>
    {
        [MongoConstants.ItemDescriptionField] = MongoConstants.ItemDescriptionLC,
        [MongoConstants.ItemMakeField] = MongoConstants.ItemMakeLC,
        [MongoConstants.ItemModelField] = MongoConstants.ItemModelLC,
        [MongoConstants.ItemSerialNumberField] = MongoConstants.ItemSerialNumberLC,
        [MongoConstants.ItemRecoveryLocationField] = MongoConstants.ItemRecoveryLocationLC,
        [MongoConstants.ItemRecoveredByField] = MongoConstants.ItemRecoveredByFieldLC,
        [MongoConstants.ItemCustodianField] = MongoConstants.ItemCustodianFieldLC,
        [MongoConstants.ItemPrimaryCaseNumber] = MongoConstants.ItemPrimaryCaseNumberLC
    };

    private long _userId = -1;

    public ItemMongoQueryBuilder(INestedFilterBuilder nestedFilterBuilder,
        IMongoQueryTypesBuilder mongoQueryTypesBuilder, IPermissionsHelper permissionsHelper)
        : base(nestedFilterBuilder, mongoQueryTypesBuilder, permissionsHelper)
    {
    }

    /// <summary>
    /// The user whose selectable offices are left out when only originating orgs are filtered.
    /// </summary>
    public override void SetUserId(long userId)
    {
        _userId = userId;
    }

    protected override long UserId => _userId;

    /// <summary>
    /// Items of the selected people, limited by office and organization selections, and visible to
    /// the organization when it created them or they are shared with it.
    /// </summary>
    protected override FilterDefinition<BsonDocument> InitialFilterDefinition(ICollection<long> peopleIds, long selectedOrgId,
        string clientDate, string clientTz, long timezoneOffset)
    {
        var builder = Builders<BsonDocument>.Filter;
        var mainFilter = builder.Empty;
        if (peopleIds is { Count: > 0 })
        {
            mainFilter &= builder.In(MongoConstants.ItemPeopleIds, peopleIds);
        }

        var selectedOrg = OfficesOrgsFilterDefinition(ref mainFilter, false, selectedOrgId);
        if (selectedOrgId > 0 || selectedOrg)
        {
            mainFilter &= builder.Eq(MongoConstants.ItemCreatingOrgId, selectedOrgId) |
                          builder.AnyEq(MongoConstants.ItemSharedOrgIds, selectedOrgId);
        }

        return mainFilter;
    }

    protected override string StaticFieldName(StaticField searchField)
    {
        if (searchField.FieldName == null) return string.Empty;
        return LowerCaseFields.TryGetValue(searchField.FieldName, out var lc) ? lc : searchField.FieldName;
    }

    protected override string IdFieldName()
    {
        return MongoConstants.ItemId;
    }

    /// <summary>
    /// A prefix or regex match on the description uses the office and description index; an empty
    /// string means no hint.
    /// </summary>
    protected override string GetHint(IEnumerable<StaticField> staticFields)
    {
        return staticFields.Any(c => (c.SearchCriteria == SearchCriteria.StartsWith || c.SearchCriteria == SearchCriteria.Regex)
                                     && c.FieldName == MongoConstants.ItemDescriptionLC)
            ? "CurrentOfficeId_1_DescriptionLC_1"
            : string.Empty;
    }

    protected override string OfficeFilterField => MongoConstants.ItemCurrentOfficeId;
    protected override string CustodyOrgFilterField => MongoConstants.ItemCustodyOrgId;
    protected override string FromOrgFilterField => MongoConstants.ItemCreatingOrgId;
}
