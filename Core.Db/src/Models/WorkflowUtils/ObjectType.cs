/*
 * Plain container pairing a named object type and its workflow type with a field list.
 */
namespace  Core.Db.Models.WorkflowUtils;

public class ObjectType
{
    public long Id { get; set; }
    public string Name { get; set; }
    public WorkflowTypeEnum WorkflowType { get; set; }
    public IEnumerable<Field> Fields { get; set; }
}
