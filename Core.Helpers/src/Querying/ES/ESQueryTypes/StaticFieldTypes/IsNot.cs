using Core.Db.ElasticSearch;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.StaticFieldTypes;

/// <summary>
/// Excludes the value. An empty value (a field without Model, as the custody criteria of the
/// transaction checks) asks for a field that has a value; with hideFromList such records are
/// left out of the list instead.
/// </summary>
public class IsNot : IStaticEsQueryTypeBase
{
    private readonly bool _hideFromList;

    public IsNot(bool hideFromList)
    {
        _hideFromList = hideFromList;
    }

    public void CreateQuery(ElasticQueryContainer queryContainer, StaticField searchField, SearchViewModel model, object fieldValue, bool isStringProperty)
    {
        if (fieldValue as string == string.Empty)
        {
            var exists = new ExistsQuery { Field = searchField.FieldName };
            if (_hideFromList)
                queryContainer.notQuery.Add(exists);
            else
                queryContainer.andQuery.Add(exists);
            return;
        }

        queryContainer.notQuery.Add(Is.Match(searchField.FieldName, fieldValue, isStringProperty));
    }
}
