/*
 * Adds the clauses for an Is criterion of a version 2 search to its group's container, choosing
 * the clause by the kind of field. Belongs-to fields get a terms query on the people ids. Tag
 * fields get a terms query nested under the tags path. Any other field gets the version 1 match,
 * which is a phrase match for text and a term otherwise.
 */
using Core.Db.ElasticSearch;
using Core.Helpers.GeneralViewModels;
using Nest;
using V1 = Core.Helpers.Querying.ES.ESQueryTypes.StaticFieldTypes;

namespace Core.Helpers.Querying.ES.V2.ESQueryTypes.StaticFieldTypes
{
    /// <summary>
    /// Matches the value; people and tag fields match any of the ids in Model. Any join other than
    /// And goes to the or-group.
    /// </summary>
    public class Is : StaticESQueryTypeBase
    {
        public override void CreateQuery(ElasticQueryContainer queryContainer, StaticFieldV2 searchField, SearchViewModelV2 model, object fieldValue, bool isStringProperty, SearchV2AndOrEnum andOr)
        {
            // This must run first, so that the inherited Add and nested helpers write into this
            // group's container.
            SetQueryContainer(queryContainer);
            var and = andOr == SearchV2AndOrEnum.And;

            if (IsBelongsToField(searchField))
            {
                if (and) AddTermsQuery(PeopleIds, searchField.Model.ToLongList());
                else AddOrTermsQuery(PeopleIds, searchField.Model.ToLongList());
            }
            else if (IsTagField(searchField))
            {
                // With And, the nested query is assembled through the start, add and finish
                // helpers. With Or, a NestedQuery holding a terms query is put straight into
                // orQuery.
                if (and)
                {
                    StartNewNestedFormQuery();
                    AddNestedAndTermsQuery(TagSearchString, searchField.Model.ToLongList());
                    FinishNestedFormQuery(TagsPath);
                }
                else
                {
                    queryContainer.orQuery.Add(new NestedQuery
                    {
                        Path = TagsPath,
                        Query = new TermsQuery { Field = TagSearchString, Terms = searchField.Model.ToLongList() }
                    });
                }
            }
            else
            {
                (and ? queryContainer.andQuery : queryContainer.orQuery).Add(V1.Is.Match(searchField.FieldName, fieldValue, isStringProperty));
            }
        }
    }
}
