/*
 * Input control kinds for custom form fields, 0 to 12, including user and person pickers.
 */
namespace Core.Db.Models.Enums;

public enum FormFieldType
{
    Text = 0,
    Textarea = 1,
    Email = 2,
    Password = 3,
    Number = 4,
    Date = 5,
    Checkbox = 6,
    SelectList = 7,
    RadioButtonList = 8,
    DropdownTypeahead = 9,
    CheckBoxList = 10,
    User = 11,
    Person = 12
}
