/*
 * Turns a search value into a match query on the field's companion Soundex field, whose name is
 * the field name with "SoundexV2" appended, so "LastName" queries "LastNameSoundexV2". The clause
 * goes into andQuery or orQuery depending on andOr.
 */
using Core.Db.ElasticSearch;
using Core.Helpers.Querying.ES.V2.ESQueryTypes.StaticFieldTypes;
using Core.Helpers.GeneralViewModels;
using System.Diagnostics.CodeAnalysis;
using Nest;

namespace Core.Helpers.Querying.ES.V2.ESQueryTypes.StaticFieldTypes
{
    public class SoundsLike : StaticESQueryTypeBase
    {
        private const string SoundexPost = "SoundexV2";

        public override void CreateQuery(ElasticQueryContainer _queryContainer, StaticFieldV2 searchField, SearchViewModelV2 model, object fieldValue, bool isStringProperty, SearchV2AndOrEnum andOr)
        {
            string fieldName = searchField.FieldName + SoundexPost;

            // Any enum value other than And, not only Or, lands in orQuery.
            if (andOr == SearchV2AndOrEnum.And)
            {
                // fieldValue must not be null, because ToString() is called on it.
                _queryContainer.andQuery.Add(new MatchQuery() { Field = fieldName, Query = fieldValue.ToString() });
            }
            else
            {
                _queryContainer.orQuery.Add(new MatchQuery() { Field = fieldName, Query = fieldValue.ToString() });
            }
        }
    }
}
