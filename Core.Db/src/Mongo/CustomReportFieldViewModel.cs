/*
 * Describes one custom form field for reports: its form, its field name and type, and its labels.
 */
namespace Core.Db.Mongo
{
    public class CustomReportFieldViewModel
    {
        public long CustomFormId { get; set; }
        public string CustomFormName { get; set; }
        public string FieldName { get; set; }
        public string FieldType { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
    }
}
