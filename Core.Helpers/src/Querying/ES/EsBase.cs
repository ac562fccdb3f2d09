/*
 * Holds the helpers that the Elasticsearch builders share. Reflection sets list the view model's
 * string, boolean and long property names. Sorts are built through the injected sort handler.
 * ConvertToStaticFieldType turns a static field's Model into the value a query type receives.
 */
using Core.Helpers.Automapper;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES;

/// <summary>
/// Shared by the version 1 and 2 Elasticsearch builders: sorting, the view model's property types
/// and static field value conversion.
/// </summary>
public abstract class EsBase<TViewModel> where TViewModel : class
{
    protected const string FormDataString = "FormData";
    protected const string FormIdString = "FormId";

    /// <summary>
    /// These fields are static in a generic class, so they are computed once per view model type.
    /// Properties are matched by exact declared type, so an int property falls into none of the
    /// sets.
    /// </summary>
    protected static readonly HashSet<string> StringPropertyNames = PropertyNames(typeof(string));
    protected static readonly HashSet<string> BooleanPropertyNames = PropertyNames(typeof(bool), typeof(bool?));
    protected static readonly HashSet<string> NumericPropertyNames = PropertyNames(typeof(long), typeof(long?));

    private readonly IGetSortFieldHandler<TViewModel> _sortFieldHandler;

    protected EsBase(IDataCache dataCache, IGetSortFieldHandler<TViewModel> sortFieldHandler)
    {
        _sortFieldHandler = sortFieldHandler;
    }

    private static HashSet<string> PropertyNames(params Type[] types) =>
        typeof(TViewModel).GetProperties().Where(p => types.Contains(p.PropertyType)).Select(p => p.Name).ToHashSet();

    /// <summary>
    /// Sorts on the index field that the handler maps the requested column to.
    /// </summary>
    protected ISort GetSortField(string field, bool asc) => new FieldSort
    {
        Field = _sortFieldHandler.GetSortField(field),
        Order = asc ? SortOrder.Ascending : SortOrder.Descending
    };

    /// <summary>
    /// Examples: a null Model gives "", which IsNot reads as a request for a field that has a
    /// value. "True" on a bool property gives true. "42" on a long property gives 42L. "ABC" on any
    /// other property gives "abc". Non-numeric text on a long property makes Convert.ToInt64 throw
    /// FormatException.
    /// </summary>
    protected virtual object ConvertToStaticFieldType(StaticField field)
    {
        if (field.Model == null)
        {
            return string.Empty;
        }
        else if (BooleanPropertyNames.Contains(field.FieldName))
        {
            return Convert.ToBoolean(field.Model.ToString());
        }
        else if (NumericPropertyNames.Contains(field.FieldName))
        {
            return Convert.ToInt64(field.Model.ToString());
        }
        else
        {
            return field.Model.ToString().ToLower();
        }
    }
}
