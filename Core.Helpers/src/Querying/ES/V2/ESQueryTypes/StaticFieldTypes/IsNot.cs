/*
 * Adds the exclusion clauses for an IsNot criterion of a version 2 search. Belongs-to fields
 * exclude records holding any of the given people ids. Tag fields exclude records through one
 * nested terms query on the tags path. Any other field gets the version 1 match in the not-group,
 * or in the not-or group for any join other than And.
 */
using Core.Db.ElasticSearch;
using Core.Helpers.GeneralViewModels;
using Nest;
using V1 = Core.Helpers.Querying.ES.ESQueryTypes.StaticFieldTypes;

namespace Core.Helpers.Querying.ES.V2.ESQueryTypes.StaticFieldTypes
{
    /// <summary>
    /// Excludes the value; people and tag fields exclude records holding any of the ids in Model.
    /// Any join other than And goes to the not-or group.
    /// </summary>
    public class IsNot : StaticESQueryTypeBase
    {
        public override void CreateQuery(ElasticQueryContainer queryContainer, StaticFieldV2 searchField, SearchViewModelV2 model, object fieldValue, bool isStringProperty, SearchV2AndOrEnum andOr)
        {
            // This must come before the helper calls below, so they write into this container.
            SetQueryContainer(queryContainer);
            var and = andOr == SearchV2AndOrEnum.And;

            if (IsBelongsToField(searchField))
            {
                if (and) AddNotTermsQuery(PeopleIds, searchField.Model.ToLongList());
                else AddNotOrTermsQuery(PeopleIds, searchField.Model.ToLongList());
            }
            else if (IsTagField(searchField))
            {
                // The nested tag query is built the same way for both joins; only the finishing
                // call chooses the not-group or the not-or group.
                StartNewNestedFormQuery();
                AddNestedFormNAndQuery(new TermsQuery { Field = TagSearchString, Terms = searchField.Model.ToLongList() });
                if (and) FinishNestedFormNotQuery(TagsPath);
                else FinishNestedFormNotOrQuery(TagsPath);
            }
            else
            {
                (and ? queryContainer.notQuery : queryContainer.notOrQuery).Add(V1.Is.Match(searchField.FieldName, fieldValue, isStringProperty));
            }
        }
    }
}
