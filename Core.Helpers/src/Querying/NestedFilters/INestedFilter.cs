/*
 * Declares a nested filter that takes its settings from a saved search plus the client's date,
 * time zone and offset, and exposes a sequence of long search ids.
 */
using System.Collections.Generic;
using Core.Db.Models;

namespace Core.Helpers.Querying.NestedFilters
{
    public interface INestedFilter
    {
        void Configure(SavedSearch savedSearch, string clientDate, string clientTz, long timeZoneOffset);

        IEnumerable<long> GetNestedSearchIds();
    }
}
