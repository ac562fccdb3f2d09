/*
 * Adds a "not equal" query for one custom form field, choosing the shape from the field's Type
 * much as Equals does. Most branches build the same query as Equals and hand it to
 * AddNestedFormNAndQuery. The checkbox-list branch differs: it expresses the negation as a false
 * flag and passes it to AddNestedFormAndQuery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

public class NotEquals : CustomEsQueryTypeBase
{
    public override void CreateQuery(ElasticQueryContainer queryContainer, List<QueryContainer> nestedFormsQueries, List<QueryContainer> nestedFormNotQueries, SearchFormField searchField, SearchViewModel model, string formFieldNameES, CustomFormItem fieldType)
    {
        SetFormQueries(nestedFormsQueries, nestedFormNotQueries);
        // IsNullOrWhiteSpace also stops null and whitespace, which Convert.ToBoolean and Single
        // would otherwise reject with an exception.
        if (string.IsNullOrWhiteSpace(searchField.Model)) return;

        SetQueryContainer(queryContainer);

        // Type is compared with case-sensitive literals. Any unmatched type ends up in the
        // phrase-match branch at the bottom.
        if (fieldType.Type == "number")
        {
            var termQuery = new TermQuery
            {
                Field = formFieldNameES,
                Value = GetNumberOrNull(searchField.Model)
            };

            AddNestedFormNAndQuery(termQuery);
        }
        else if (fieldType.Type == "checkbox")
        {
            // Convert.ToBoolean accepts only "true" or "false" in any letter case and throws
            // FormatException on other text.
            var termQuery = new TermQuery
            {
                Field = formFieldNameES,
                Value = Convert.ToBoolean(searchField.Model)
            };

            AddNestedFormNAndQuery(termQuery);
        }
        else if (fieldType.Type == "checkboxlist")
        {
            // Single throws unless exactly one option's Value equals Model.
            CustomFormOptions option = fieldType.Options.Single(i => i.Value == searchField.Model);
            // The path matches the one Contains builds, "f.Name.Red" for field "f" and text "Red".
            // Here the term asks for false, and the And call carries it.
            var termQuery = new TermQuery
            {
                Field = $"{formFieldNameES}.Name.{option.Text}",
                Value = false
            };

            AddNestedFormAndQuery(termQuery);
        }
        else if (fieldType.Type == "selectlist" || fieldType.Type == "radiobuttonlist")
        {
            // The option text is matched whole on the .keyword subfield, the same term Equals
            // builds for these list types.
            CustomFormOptions option = fieldType.Options.Single(i => i.Value == searchField.Model);
            var termQuery = new TermQuery
            {
                Field = formFieldNameES + ".keyword",
                Value = option.Text
            };

            AddNestedFormNAndQuery(termQuery);
        }
        else if (fieldType.Type == "dropdowntypeahead")

        {
            // For typeahead fields the option text is phrase-matched on the field itself, as in
            // Equals.
            CustomFormOptions option = fieldType.Options.Single(i => i.Value == searchField.Model);
            var query = new MatchPhraseQuery
            {
                Field = formFieldNameES,
                Query = option.Text
            };

            AddNestedFormNAndQuery(query);
        }
        else
        {
            // Other types phrase-match the raw Model text.
            var phraseQuery = new MatchPhraseQuery
            {
                Field = formFieldNameES,
                Query = searchField.Model
            };

            AddNestedFormNAndQuery(phraseQuery);
        }
    }
}
