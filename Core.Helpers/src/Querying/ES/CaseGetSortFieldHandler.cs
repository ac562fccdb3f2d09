using Core.Db.ElasticSearch;

namespace Core.Helpers.Querying.ES;

/// <summary>
/// Translates a requested sort column into the cases-index field to sort on, so ordering uses the
/// lowercase copy of a text field rather than the field itself.
/// </summary>
public class CaseGetSortFieldHandler : IGetSortFieldHandler<CaseViewModelES>
{
    public string GetSortField(string orderBy)
    {
        // Matching is exact and case-sensitive; any unmapped name is returned as is.
        if (orderBy == "CaseNumber") return "CaseNumberLC";
        else if (orderBy == "CaseOfficer") return "CaseOfficerLC";
        else if (orderBy == "CaseOfficers") return "CaseOfficersLC";
        else if (orderBy == "CaseOfficerGroups") return "CaseOfficerGroupsLC";
        else if (orderBy == "OffenseType") return "OffenseTypeLC";
        else if (orderBy == "OffenseLocation") return "OffenseLocationLC";
        else if (orderBy == "OfficeName") return "OfficeNameLC";
        else if (orderBy == "Creator") return "CreatorLC";
        else return orderBy;
    }
}
