/*
 * Returns the value itself when it already is a List<object>; otherwise, including for a
 * List<long>, it returns a new empty list.
 */
using System.Collections.Generic;

namespace Core.Helpers.Querying.ES.V2.ESQueryTypes
{
    public static class SearchV2Extensions
    {
        public static List<object> ToLongList(this object model)
        {
            var obj = model as List<object>;
            return obj ?? new List<object>();
        }
    }
}
