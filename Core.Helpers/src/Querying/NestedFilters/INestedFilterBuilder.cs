/*
 * Produces lists of nested filters in two ways: a base list from a search view model, and a child
 * list from a saved search with the client's date, time zone name and offset.
 */
using System.Collections.Generic;
using Core.Db.Models;
using Core.Helpers.GeneralViewModels;

namespace Core.Helpers.Querying.NestedFilters
{
    public interface INestedFilterBuilder
    {
        List<INestedFilter> CreateBase(SearchViewModel model);
        List<INestedFilter> CreateChildren(SavedSearch savedSearch, string clientDate, string clientTz,long timeZoneOffset);
    }
}
