/*
 * Report field definition extended with the entered value and a search name.
 */
namespace Core.Db.Mongo
{
    public class FormItemViewModel : CustomReportFieldViewModel
    {
        public string Value { get; set; }
        public string SearchName { get; set; }
    }
}
