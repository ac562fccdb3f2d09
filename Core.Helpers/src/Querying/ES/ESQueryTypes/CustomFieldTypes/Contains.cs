/*
 * Adds a "contains" query for one custom form field. Checkbox lists are matched by a flag stored
 * under the chosen option's text. Every other type is matched by a lowercase wildcard on the raw
 * input.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

public class Contains : CustomEsQueryTypeBase
{
    public override void CreateQuery(ElasticQueryContainer queryContainer, List<QueryContainer> nestedFormsQueries, List<QueryContainer> nestedFormNotQueries, SearchFormField searchField, SearchViewModel model, string formFieldNameES, CustomFormItem fieldType)
    {
        SetFormQueries(nestedFormsQueries, nestedFormNotQueries);
        if (searchField.Model == string.Empty) return;

        SetQueryContainer(queryContainer);

        if (fieldType.Type == "checkboxlist")
        {
            // Single throws InvalidOperationException unless exactly one option has a Value equal
            // to Model, so a stale or duplicated option value fails the whole query build.
            CustomFormOptions option = fieldType.Options.Single(i => i.Value == searchField.Model);

            var termQuery = new TermQuery
            {
                Field = $"{formFieldNameES}.Name.{option.Text}",
                Value = true
            };

            AddNestedFormAndQuery(termQuery);
        }
        else
        {
            // Model is lowercased and wrapped in asterisks, so "Red" becomes "*red*" and matches
            // terms that contain it anywhere.
            var wildcardQuery = new WildcardQuery
            {
                Field = formFieldNameES,
                Value = $"*{searchField.Model.ToLower()}*"
            };

            AddNestedFormAndQuery(wildcardQuery);
        }
    }
}
