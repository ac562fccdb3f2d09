using Core.Db.ElasticSearch;

namespace Core.Helpers.Querying.ES;

/// <summary>
/// Translates a requested sort column into the notes-index field to sort on, so ordering uses the
/// lowercase copy of a text field rather than the field itself.
/// </summary>
public class NoteGetSortFieldHandler : IGetSortFieldHandler<NoteViewModelES>
{
    public string GetSortField(string orderBy)
    {
        // Matching is exact and case-sensitive; any unmapped name, including null or empty, is
        // returned as is and must already be a valid sort field.
        if (orderBy == "EntityName") return "EntityNameLC";
        else if (orderBy == "Text") return "TextLC";
        else if (orderBy == "UserFirstName") return "UserFirstNameLC";
        else if (orderBy == "UserLastName") return "UserLastNameLC";
        else if (orderBy == "NoteCategoryName") return "NoteCategoryNameLC";
        else if (orderBy == "OfficeName") return "OfficeNameLC";
        else if (orderBy == "NoteTypeName") return "NoteTypeNameLC";
        else return orderBy;
    }
}
