using Core.Helpers.Querying.ES.V2.ESQueryTypes;

namespace Core.Helpers.Querying.ES.ESQueryTypes;

/// <summary>
/// The version 1 query types add their clauses with the version 2 helpers (SetFormQueries and
/// SetQueryContainer before the Add methods).
/// </summary>
public abstract class ESQueryTypesBase : ESQueryTypesBaseV2
{
}
