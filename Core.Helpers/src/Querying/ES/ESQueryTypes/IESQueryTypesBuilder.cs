using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;
using Core.Helpers.Querying.ES.ESQueryTypes.StaticFieldTypes;

namespace Core.Helpers.Querying.ES.ESQueryTypes;

/// <summary>
/// Builds the tables that map each search type to its version 1 query builder, for static and for
/// custom form fields.
/// </summary>
public interface IESQueryTypesBuilder
{
    Dictionary<FormSearchTypes, IStaticEsQueryTypeBase> CreateStaticFieldTypes();
    Dictionary<FormSearchTypes, ICustomEsQueryTypeBase> CreateCustomFieldTypes();
}
