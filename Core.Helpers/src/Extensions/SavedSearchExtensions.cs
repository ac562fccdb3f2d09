using System.Collections.Generic;
using Core.Helpers.GeneralViewModels;

namespace Core.Helpers.Extensions
{
    public static class SavedSearchExtensions
    {
        /// <summary>
        /// Maps stored search parameters onto a live search. Office ids and the client's date, zone
        /// and offset come from the current request rather than the saved search, as do the case
        /// officer ids that the case searches pass.
        /// </summary>
        public static SearchViewModel ToSearchViewModel(this SavedSearchParamsViewModel source, string clientDate, string clientTz, long timezoneOffset, List<long> officeIds, List<string> caseOfficerIds = null) => new()
        {
            Tags = source.TagsToSearch,
            IsSearchingInSublocations = source.SearchSublocations,
            OfficeIds = officeIds,
            DynamicFields = source.Forms,
            StaticFields = source.Fields,
            ClientDate = clientDate,
            ClientTz = clientTz,
            TimezoneOffset = timezoneOffset,
            PeopleIds = source.PeopleIds,
            CaseOfficerIds = caseOfficerIds
        };
    }
}
