/*
 * Builds a MongoDB filter over BsonDocument from a SearchViewModel, with the field layout set by
 * TViewModel and by the subclass's abstract members. The constructor reflects over TViewModel's
 * public properties and records which names are long or bool, so that static field values can
 * later be converted to those types. CreateQuery stores the search in fields and starts from the
 * subclass's InitialFilterDefinition. It then ANDs on one _id filter per nested filter, followed
 * by the custom form field and static field queries, each taken from a query-type map keyed by
 * FormSearchTypes. Subclasses may call OfficesOrgsFilterDefinition to add office and organisation
 * limits, and GetHint reads the static fields of the last CreateQuery, so two concurrent queries
 * on one instance overwrite each other's state.
 */
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.Mongo.MongoQueryTypes;
using Core.Helpers.Querying.NestedFilters;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Reflection;
using Core.Helpers.Extensions;
using Core.Helpers.Permissions;

namespace Core.Helpers.Querying.Mongo;

public abstract class MongoQueryBuilderBase<TViewModel> : IMongoQueryBuilderGeneric<TViewModel>, IMongoQueryBuilder
{
    private readonly INestedFilterBuilder _nestedFilterBuilder;
    private readonly IMongoQueryTypesBuilder _mongoQueryTypesBuilder;
    private readonly IPermissionsHelper _permissionsHelper;
    /// <summary>
    /// Per-query state written by CreateQuery and read by the later build steps, GetHint and
    /// OfficesOrgsFilterDefinition.
    /// </summary>
    private List<INestedFilter> _nestedFilters;
    private IEnumerable<SearchFormField> _customFields;
    private IEnumerable<StaticField> _staticFields;
    private FilterDefinition<BsonDocument> _filterDefinition;
    private SearchViewModel _searchVm;
    private readonly FilterDefinitionBuilder<BsonDocument> _builder = Builders<BsonDocument>.Filter;

    /// <summary>
    /// Matching is by exact type, so only long and long? count as numeric; int or double properties
    /// fall through to the lower-cased string branch of ConvertToStaticFieldType.
    /// </summary>
    private readonly List<Type> _numericalTypes = new List<Type>
    {
        typeof(long),
        typeof(long?)
    };

    private readonly List<Type> _booleanTypes = new List<Type>
    {
        typeof(bool),
        typeof(bool?)
    };

    /// <summary>
    /// Property names whose static field values ConvertToStaticFieldType turns into Int64 or
    /// Boolean. SetHistoryPropertyTypes can add duplicates, which does not change Contains lookups.
    /// </summary>
    protected readonly List<string> NumericPropertyNames = new();
    protected readonly List<string> BooleanPropertyNames = new();

    protected abstract string GetHint(IEnumerable<StaticField> staticFields);

    protected abstract string StaticFieldName(StaticField searchField);

    protected abstract string IdFieldName();

    protected abstract FilterDefinition<BsonDocument> InitialFilterDefinition(ICollection<long> peopleIds,
        long selectedOrgId, string clientDate, string clientTz, long timezoneOffset);

    protected abstract string OfficeFilterField { get; }

    public MongoQueryBuilderBase(INestedFilterBuilder nestedFilterBuilder,
        IMongoQueryTypesBuilder mongoQueryTypesBuilder,
        IPermissionsHelper permissionsHelper)
    {
        _nestedFilterBuilder = nestedFilterBuilder;
        _mongoQueryTypesBuilder = mongoQueryTypesBuilder;
        _permissionsHelper = permissionsHelper;
        // Runs in the base constructor, so both name lists are filled before any subclass
        // constructor body runs.
        SetPropertyTypes();
    }

    private void SetPropertyTypes()
    {
        var propertyList = typeof(TViewModel).GetProperties(BindingFlags.Instance
                                                            | BindingFlags.Public).ToList();
        foreach (var p in propertyList)
        {
            if (_numericalTypes.Contains(p.PropertyType))
            {
                NumericPropertyNames.Add(p.Name);
            }
            else if (_booleanTypes.Contains(p.PropertyType))
            {
                BooleanPropertyNames.Add(p.Name);
            }
        }
    }

    /// <summary>
    /// Appends a second type's long and bool property names to the same lists, so fields of that
    /// type are converted as well.
    /// </summary>
    protected void SetHistoryPropertyTypes<TBaseViewModel>()
    {
        var propertyList = typeof(TBaseViewModel).GetProperties(BindingFlags.Instance
                                                                | BindingFlags.Public).ToList();
        foreach (var p in propertyList)
        {
            if (_numericalTypes.Contains(p.PropertyType))
            {
                NumericPropertyNames.Add(p.Name);
            }
            else if (_booleanTypes.Contains(p.PropertyType))
            {
                BooleanPropertyNames.Add(p.Name);
            }
        }
    }

    /// <summary>
    /// The steps run in this order because BuildNestedFilters and the private CreateQuery read the
    /// fields set here. A non-blank historyItemFieldName moves the nested _id match under that
    /// subdocument.
    /// </summary>
    public FilterDefinition<BsonDocument> CreateQuery(SearchViewModel searchVm, long organizationId, string historyItemFieldName = null)
    {
        _searchVm = searchVm;
        // The ToArray happens once here, so the later loops do not enumerate the source more than
        // once. A saved search without fields or forms leaves them null.
        _staticFields = searchVm.StaticFields as StaticField[] ?? searchVm.StaticFields?.ToArray();
        _customFields = searchVm.DynamicFields as SearchFormField[] ?? searchVm.DynamicFields?.ToArray();
        _nestedFilters = _nestedFilterBuilder.CreateBase(searchVm);
        // Every later part is ANDed onto this starting filter, so the rest of the build can only
        // narrow it.
        _filterDefinition = InitialFilterDefinition(_searchVm.PeopleIds, organizationId, _searchVm.ClientDate,
            _searchVm.ClientTz, _searchVm.TimezoneOffset);
        BuildNestedFilters(historyItemFieldName);
        return CreateQuery();
    }

    private FilterDefinition<BsonDocument> CreateQuery()
    {
        // Custom fields are added before static fields; both are ANDed, so the order only changes
        // the shape of the filter, not its result.
        if (_customFields is not null)
        {
           AddCustomFormQuery();
        }
        if (_staticFields is not null)
        {
          AddStaticFieldQuery();
        }
        return _filterDefinition;
    }

    private void AddCustomFormQuery()
    {

        var queryTypes = _mongoQueryTypesBuilder.CreateCustomFieldTypes();
        foreach (var searchField in _customFields)
        {
            // Matches any document that has a FormData element with this form id, ignoring
            // SearchCriteria and any value.
            if (searchField.SearchJustForm)
            {
                _filterDefinition &= _builder.ElemMatch("FormData", _builder.Eq("FormId", searchField.FormId));
                continue;
            }
            // The integer SearchCriteria, cast to FormSearchTypes, picks the query type that
            // builds this field's condition.
            _filterDefinition &= queryTypes[(FormSearchTypes)searchField.SearchCriteria].GetQuery(searchField, _searchVm);
        }
    }

    private void AddStaticFieldQuery()
    {

        var queryTypes = _mongoQueryTypesBuilder.CreateStaticFieldTypes();
        foreach (var searchField in _staticFields)
        {
            // These selections are not plain field conditions; OfficesOrgsFilterDefinition handles
            // them from the id lists on the search model.
            if (searchField.FieldName == StringConstants.OfficeSelectionName | searchField.FieldName == "PeopleIds" |
                searchField.FieldName == StringConstants.CustodyOrgSelectionName |
                searchField.FieldName == StringConstants.FromOrgSelectionName |
                searchField.FieldName == StringConstants.SearchRegardlessOfOffice)
            {
                continue;
            }

            if (searchField.FieldName.StartsWith("SavedSearchId_"))
            {
                continue;
            }

            // The conversion runs before the rename below because the property name lists hold the
            // view model names. The rename changes the StaticField object that the search model
            // also holds.
            var convertedModel = ConvertToStaticFieldType(searchField);
            searchField.FieldName = StaticFieldName(searchField);
            _filterDefinition &=
                queryTypes[(FormSearchTypes)searchField.SearchCriteria].GetQuery(searchField, _searchVm,
                    convertedModel);
        }
    }

    /// <summary>
    /// Returns true only when at least one office, custody or from-org restriction was added. An
    /// empty field name turns the matching restriction off, and history searches prefix the office
    /// and custody fields with parentName.
    /// </summary>
    protected bool OfficesOrgsFilterDefinition(ref FilterDefinition<BsonDocument> filterDef, bool isHistorySearch, long orgId, string parentName = null)
    {
        var staticFields = _searchVm.StaticFields as StaticField[] ?? _searchVm.StaticFields.ToArray();
        FilterDefinition<BsonDocument> officeDef = null;
        FilterDefinition<BsonDocument> custodyOrgDef = null;
        FilterDefinition<BsonDocument> fromOrgDef = null;
        var officeSelection =
            staticFields.FirstOrDefault(s => s.FieldName == StringConstants.OfficeSelectionName);
        var custodyOrgSelection =
            staticFields.FirstOrDefault(s => s.FieldName == StringConstants.CustodyOrgSelectionName);
        var fromOrgSelection =
            staticFields.FirstOrDefault(s => s.FieldName == StringConstants.FromOrgSelectionName);
        var searchRegardlessOfOffice = staticFields.FirstOrDefault(s => s.FieldName == StringConstants.SearchRegardlessOfOffice);
        var builder = Builders<BsonDocument>.Filter;
        var officeFilterName = isHistorySearch ? parentName + "." + OfficeFilterField : OfficeFilterField;
        var custodyOrgFilterName = isHistorySearch ? parentName + "." + CustodyOrgFilterField : CustodyOrgFilterField;
        // The from-org field never gets the history prefix.
        var fromOrgFilterName = FromOrgFilterField;
        var searchRegardlessOfOfficeVal = false;
        // The regardless-of-office flag only counts when a from-org field is defined; when set,
        // the office and custody restrictions are skipped.
        if (fromOrgFilterName != String.Empty)
        {
            if (searchRegardlessOfOffice is not null && searchRegardlessOfOffice.Model is bool b == true && b)
            {
                searchRegardlessOfOfficeVal = true;
            }
        }
        if (officeFilterName != string.Empty && officeSelection is not null && _searchVm.OfficeIds.Count > 0 && !searchRegardlessOfOfficeVal)
        {
            // An Is criterion gives In over the selected ids; every other criterion gives Nin.
            officeDef = officeSelection.SearchCriteria == (int)FormSearchTypes.Is
                ? builder.In(officeFilterName, _searchVm.OfficeIds)
                : builder.Nin(officeFilterName, _searchVm.OfficeIds);
        }
        if (custodyOrgFilterName != string.Empty && custodyOrgSelection is not null && _searchVm.CustodyOrgIds.Count > 0 && !searchRegardlessOfOfficeVal)
        {
            custodyOrgDef = custodyOrgSelection.SearchCriteria == (int)FormSearchTypes.Is
                ? builder.In(custodyOrgFilterName, _searchVm.CustodyOrgIds)
                : builder.Nin(custodyOrgFilterName, _searchVm.CustodyOrgIds);
        }
        if (fromOrgFilterName != string.Empty && fromOrgSelection is not null && _searchVm.FromOrgIds.Count > 0)
        {
            fromOrgDef = fromOrgSelection.SearchCriteria == (int)FormSearchTypes.Is
                ? builder.In(fromOrgFilterName, _searchVm.FromOrgIds)
                : builder.Nin(fromOrgFilterName, _searchVm.FromOrgIds);
        }
        // If a from-org filter exists and both the office and custody selections are present but
        // have no ids, the filter excludes the offices the user can select in orgId, using UserId
        // (-1 unless overridden).
        if (!fromOrgDef.IsNullOrDefault() && !searchRegardlessOfOfficeVal)
        {
            if (officeFilterName != String.Empty && officeSelection is not null && _searchVm.OfficeIds.Count == 0 &&
                custodyOrgFilterName != String.Empty && custodyOrgSelection is not null && _searchVm.CustodyOrgIds.Count == 0)
            {
                List<long> officeIdsToSelect = _permissionsHelper.GetIdsOfOfficesUserCanSelect(orgId, UserId);
                officeDef = builder.Nin(officeFilterName, officeIdsToSelect);
            }
        }
        // When both are present, they are combined with OR: office In [1,2] and custody In [5]
        // give filterDef AND (office in [1,2] OR custody in [5]).
        if (!officeDef.IsNullOrDefault() && !custodyOrgDef.IsNullOrDefault())
        {
            filterDef = filterDef & (officeDef | custodyOrgDef);
        }
        else
        {
            if (!officeDef.IsNullOrDefault())
            {
                filterDef = filterDef & officeDef;
            }
            if (!custodyOrgDef.IsNullOrDefault())
            {
                filterDef = filterDef & custodyOrgDef;
            }
        }

        if (!fromOrgDef.IsNullOrDefault())
        {
            filterDef = filterDef & fromOrgDef;
        }

        if (officeDef.IsNullOrDefault() && custodyOrgDef.IsNullOrDefault() && fromOrgDef.IsNullOrDefault())
        {
            return false;
        }
        return true;
    }

    private BsonValue ConvertToStaticFieldType(StaticField field)
    {
        // A null model gives an empty string, not a BSON null.
        if (field.Model is null) return string.Empty;
        if (BooleanPropertyNames.Contains(field.FieldName))
        {
            // Parsed from ToString, so "true" or "False" work, while text such as "yes" makes
            // Convert.ToBoolean throw FormatException.
            return Convert.ToBoolean(field.Model.ToString());
        }
        if (NumericPropertyNames.Contains(field.FieldName))
        {
            // For example, a model of "12" becomes Int64 12; non-numeric text throws
            // FormatException.
            return Convert.ToInt64(field.Model.ToString());
        }
        // All other values are compared as lower-cased strings.
        return field.Model.ToString().ToLower();
    }

    private void BuildNestedFilters(string historyItemFieldName = null)
    {
        var doHistoryNestedFilter = !string.IsNullOrWhiteSpace(historyItemFieldName);
        var builder = Builders<BsonDocument>.Filter;
        foreach (var filter in _nestedFilters)
        {
            // Each nested filter adds its own In on _id, so a document must match every nested
            // filter.
            var field = doHistoryNestedFilter ? historyItemFieldName + "._id" : "_id";
            _filterDefinition = _filterDefinition & builder.In(field, filter.GetNestedSearchIds());
        }
    }

    /// <summary>
    /// Uses the static fields of the last CreateQuery; before the first call it passes null.
    /// </summary>
    public string GetHint()
    {
        return GetHint(_staticFields);
    }

    /// <summary>
    /// Does nothing here; an override can keep the id that the UserId property returns.
    /// </summary>
    public virtual void SetUserId(long UserId)
    {

    }

    /// <summary>
    /// An empty name here turns off the custody restriction in OfficesOrgsFilterDefinition;
    /// FromOrgFilterField works the same way.
    /// </summary>
    protected virtual string CustodyOrgFilterField
    {
        get
        {
            return string.Empty;
        }
    }

    protected virtual string FromOrgFilterField
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// -1 is what GetIdsOfOfficesUserCanSelect receives unless a subclass overrides this.
    /// </summary>
    protected virtual long UserId
    {
        get
        {
            return -1;
        }
    }
}
