using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.ES.V2.ESQueryTypes.StaticFieldTypes;

namespace Core.Helpers.Querying.ES.V2.ESQueryTypes
{
    /// <summary>
    /// Builds the table that maps each search type to its version 2 static field query builder.
    /// </summary>
    public interface IESQueryTypesBuilderV2
    {
        Dictionary<FormSearchTypes, StaticESQueryTypeBase> CreateStaticFieldTypes();
    }
}
