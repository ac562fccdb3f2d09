/*
 * One record-selection filter of a workflow: a filter kind plus an optional field name, matching
 * operation and value. The Workflow back-reference is JsonIgnore, so serializing a filter does not
 * recurse into its workflow.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class WorkflowFilter
{
    public long Id { get; set; }
    
    public long WorkflowId { get; set; }

    public RecordSelectionFilterEnum RecordSelectionFilter { get; set; }

    public string? RecordSelectionFilterFieldName { get; set; }

    public MatchingOperationEnum? RecordSelectionFilterMatchingOperation { get; set; }

    public string? RecordSelectionFilterValue { get; set; }

    [JsonIgnore]
    public Workflow? Workflow { get; set; }
}
