/*
 * Translates a requested sort column name into the Elasticsearch field to sort item documents by,
 * swapping known text columns for their "LC" counterpart fields; any other name is returned
 * unchanged so it is used as the field directly.
 */
using Core.Db.ElasticSearch;

namespace Core.Helpers.Querying.ES;

public class ItemGetSortFieldHandler : IGetSortFieldHandler<ItemViewModelES>
{
    public const string ItemRecoveredByFieldLC = "RecoveredByLC";
    public const string ItemSubmittedByFieldLC = "SubmittedByLC";
    public const string ItemCustodianFieldLC = "CustodianLC";
    public const string PrimaryCaseNumberField = "PrimaryCaseNumber";
    public const string PrimaryCaseNumberFieldLC = "PrimaryCaseNumberLC";
    public const string LocationFieldLC = "LocationLC";
    public const string ItemLocationField = "Location";


    public string GetSortField(string orderBy)
    {
        // Matching is exact and case-sensitive, so "Description" becomes "DescriptionLC" but
        // "description" falls through unchanged, and a null orderBy matches nothing and comes back
        // as null.
        if (orderBy == "Description") return "DescriptionLC";
        else if (orderBy == "Model") return "ModelLC";
        else if (orderBy == "Make") return "MakeLC";
        else if (orderBy == "SerialNumber") return "SerialNumberLC";
        else if (orderBy == "RecoveryLocation") return "RecoveryLocationLC";
        else if (orderBy == "RecoveredBy") return ItemRecoveredByFieldLC;
        else if (orderBy == "SubmittedBy") return ItemSubmittedByFieldLC;
        else if (orderBy == "Custodian") return ItemCustodianFieldLC;
        else if (orderBy == PrimaryCaseNumberField) return PrimaryCaseNumberFieldLC;
        else if (orderBy == ItemLocationField) return LocationFieldLC;
        else return orderBy;
    }
}
