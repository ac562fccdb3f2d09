/*
 * Adds an equality query for one custom form field, choosing the query shape from the field's
 * Type. Number and checkbox fields use typed term queries. List fields first resolve the submitted
 * option Value to its display Text and then match that text. Every other type uses a phrase match
 * on the raw input. Unlike most sibling types, it also skips null and whitespace input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

public class Equals : CustomEsQueryTypeBase
{
    public override void CreateQuery(ElasticQueryContainer queryContainer, List<QueryContainer> nestedFormsQueries, List<QueryContainer> nestedFormNotQueries, SearchFormField searchField, SearchViewModel model, string formFieldNameES, CustomFormItem fieldType)
    {
        SetFormQueries(nestedFormsQueries, nestedFormNotQueries);
        // IsNullOrWhiteSpace also stops null and "  ". Without it those values would reach
        // Convert.ToBoolean or Single, and neither accepts them.
        if (string.IsNullOrWhiteSpace(searchField.Model)) return;

        SetQueryContainer(queryContainer);

        // Type is compared with case-sensitive literals. A type such as "Number" or an unlisted
        // type falls through to the phrase match at the end.
        if (fieldType.Type == "number")
        {
            var termQuery = new TermQuery
            {
                Field = formFieldNameES,
                Value = GetNumberOrNull(searchField.Model)
            };

            AddNestedFormAndQuery(termQuery);
        }
        else if (fieldType.Type == "checkbox")
        {
            // Convert.ToBoolean accepts "true" or "false" in any letter case and throws
            // FormatException on anything else, such as "1".
            var termQuery = new TermQuery
            {
                Field = formFieldNameES,
                Value = Convert.ToBoolean(searchField.Model)
            };

            AddNestedFormAndQuery(termQuery);
        }
        else if (fieldType.Type == "checkboxlist")
        {
            // Single throws InvalidOperationException when no option, or more than one, has a
            // Value equal to Model.
            CustomFormOptions option = fieldType.Options.Single(i => i.Value == searchField.Model);
            // Both clauses must hold. The Name subfield must contain the option text as a phrase,
            // and the Value subfield must be true.
            var optionQuery = new BoolQuery
            {
                Must = new List<QueryContainer>
                {
                    new MatchPhraseQuery
                    {
                        Field = formFieldNameES + ".Name",
                        Query = option.Text
                    },
                    new TermQuery
                    {
                        Field = formFieldNameES + ".Value",
                        Value = true
                    }
                }
            };

            AddNestedFormAndQuery(optionQuery);
        }
        else if (fieldType.Type == "selectlist" || fieldType.Type == "radiobuttonlist")
        {
            CustomFormOptions option = fieldType.Options.Single(i => i.Value == searchField.Model);
            // The option text is matched whole against the .keyword subfield, so "Red" does not
            // match "Dark Red".
            var termQuery = new TermQuery
            {
                Field = formFieldNameES + ".keyword",
                Value = option.Text
            };

            AddNestedFormAndQuery(termQuery);
        }
        else if (fieldType.Type == "dropdowntypeahead")
        {
            CustomFormOptions option = fieldType.Options.Single(i => i.Value == searchField.Model);
            // Typeahead options are matched as a phrase on the field itself, not on .keyword, so
            // "Red" can also match "Dark Red".
            var query = new MatchPhraseQuery
            {
                Field = formFieldNameES,
                Query = option.Text
            };

            AddNestedFormAndQuery(query);
        }
        else
        {
            // Any other type phrase-matches the raw Model text instead of an option text.
            var phraseQuery = new MatchPhraseQuery
            {
                Field = formFieldNameES,
                Query = searchField.Model
            };

            AddNestedFormAndQuery(phraseQuery);
        }
    }
}
