/*
 * Name and untyped value pair, used here for select-field options.
 */
namespace Core.Db.Models.WorkflowUtils
{
    public class NameValueType
    {
        public string Name {get; set;}
        public object Value {get; set;}
    }
}
