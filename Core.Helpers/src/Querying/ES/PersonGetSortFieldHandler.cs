using Core.Db.ElasticSearch;

namespace Core.Helpers.Querying.ES;

/// <summary>
/// Translates a requested sort column into the people-index field to sort on, so ordering uses the
/// lowercase copy of a name field rather than the field itself.
/// </summary>
public class PersonGetSortFieldHandler : IGetSortFieldHandler<PersonViewModelES>
{
    public string GetSortField(string orderBy)
    {
        // Matching is exact and case-sensitive; any unmapped name, including null or empty, is
        // returned as is and must already be a valid sort field.
        if (orderBy == "BusinessName") return "BusinessNameLC";
        else if (orderBy == "Name") return "NameLC";
        else if (orderBy == "FirstName") return "FirstNameLC";
        else if (orderBy == "MiddleName") return "MiddleNameLC";
        else if (orderBy == "LastName") return "LastNameLC";
        else if (orderBy == "Alias") return "AliasLC";
        else if (orderBy == "DriverLicence") return "DriverLicenceLC";
        else return orderBy;
    }
}
