/*
 * Pairs a form id with a free-form dictionary of field values.
 */
namespace Core.Db.Models;

public class FormDatumTask
{
    public long Id { get; set; }
    public long FormId { get; set; }
    public Dictionary<string, object> Data { get; set; }
}
