using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.ES.V2.ESQueryTypes.StaticFieldTypes;

namespace Core.Helpers.Querying.ES.V2.ESQueryTypes
{
    /// <summary>
    /// Builds the version 2 static table; each call returns new instances, as the types keep the
    /// container of the group they write to.
    /// </summary>
    public class ESQueryTypesBuilderV2 : IESQueryTypesBuilderV2
    {
        public Dictionary<FormSearchTypes, StaticESQueryTypeBase> CreateStaticFieldTypes()
        {
            return new Dictionary<FormSearchTypes, StaticESQueryTypeBase>
            {
                { FormSearchTypes.Is, new Is() },
                { FormSearchTypes.IsNot, new IsNot() },
                { FormSearchTypes.SoundsLike, new SoundsLike() }
            };
        }
    }
}
