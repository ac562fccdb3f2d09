/*
 * Shared base for the custom-field query types. It fixes the CreateQuery signature that each
 * subclass overrides and supplies numeric parsing for their inputs.
 */
using System;
using System.Collections.Generic;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

public abstract class CustomEsQueryTypeBase : ESQueryTypesBase, ICustomEsQueryTypeBase
{
    public abstract void CreateQuery(ElasticQueryContainer queryContainer, List<QueryContainer> formQueries, List<QueryContainer> formNotQueries, SearchFormField searchField, SearchViewModel model, string formFieldNameES, CustomFormItem fieldType);

    protected internal static double? GetNumberOrNull(string model)
    {
        return !string.IsNullOrWhiteSpace(model)
            ? Convert.ToDouble(model)
            : null;
    }
}
