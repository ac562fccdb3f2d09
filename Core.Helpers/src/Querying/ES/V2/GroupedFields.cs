/*
 * Holds one run of search fields; IsGrouped marks fields that join as one group.
 */
using Core.Helpers.GeneralViewModels;
using System.Collections.Generic;

namespace Core.Helpers.Querying.ES.V2
{
    public class GroupedFields
    {
        public bool IsGrouped { get; set; }
        public List<StaticFieldV2> Fields { get; set; } = new List<StaticFieldV2>();
    }
}
