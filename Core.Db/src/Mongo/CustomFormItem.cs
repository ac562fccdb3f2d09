/*
 * Definition of one custom form field: name, type, label, number formatting, choice options, a
 * required rule and a condition on another field. CustomFormItemExt adds the owning form's id and
 * name and a search name.
 */
using System;
using System.Collections.Generic;

namespace Core.Db.Mongo
{
    public class CustomFormItem
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string DisplayName { get; set; }
        public bool IsDeleted { get; set; }
        public string Decimals { get; set; }
        public string NumberFormat { get; set; }
        public List<CustomFormOptions> Options { get; set; }
        public CustomFormItemValidation Validation { get; set; }
        public Conditions Conditions { get; set; }
    }

    public class CustomFormItemExt : CustomFormItem
    {
        public long FormId { get; set; }
        public string FormName { get; set; }
        public string SearchName { get; set; }
    }

    public class CustomFormOptions
    {
        public string Value { get; set; }
        public string Text { get; set; }
    }

    public class CustomFormItemValidation
    {
        /// <summary>
        /// Nullable, so a field can leave required unset as well as true or false.
        /// </summary>
        public bool? Required { get; set; }
    }

    public class Conditions
    {
        /// <summary>
        /// Typed as object so the compared value can be of any kind.
        /// </summary>
        public object FieldValue { get; set; }
        public bool Conditional { get; set; }
        public string FieldName { get; set; }
    }
}
