/*
 * Turns the FormData array of a Bson item into a flat list of display rows, one row per field of
 * each attached custom form. Field definitions come from the data cache by form id. Each field's
 * value is looked up by name in the entry's Data document and parsed by the report field helper
 * with the entry's organization id. The second Convert builds the row list, and the first only
 * assigns that list to the view model.
 */
using Core.Db.Mongo;
using Core.Helpers.Reporting;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Helpers.Automapper
{
    public class FormListConverter : IFormListConverter
    {
        public const string TextFieldType = "text";
        public const string TextAreaFieldType = "textarea";
        public const string PasswordFieldType = "password";
        public const string EmailFieldType = "email";
        public const string SelectListFieldType = "selectlist";
        public const string RadioListFieldType = "radiobuttonlist";
        public const string CheckBoxListFieldType = "checkboxlist";
        public const string DropdownTypeaheadFieldType = "dropdowntypeahead";
        public const string UserFieldType = "user";
        public const string PersonFieldType = "person";

        readonly IReportCustomFormFieldHelper reportCustomFormFieldHelper;
        readonly IDataCache dataCache;

        public FormListConverter(IReportCustomFormFieldHelper reportCustomFormFieldHelper, IDataCache dataCache)
        {
            this.reportCustomFormFieldHelper = reportCustomFormFieldHelper;
            this.dataCache = dataCache;
        }

        public void Convert(
            IFormDataList itemVm,
            BsonDocument source,
            int formDataAmmount
        )
        {
            itemVm.FormDataParsed = Convert(source, formDataAmmount);
        }

        public List<FormItemViewModel> Convert(BsonDocument source, int formDataAmmount)
        {
            var result = new List<FormItemViewModel>();
            // A zero or negative amount returns an empty list without reading FormData, so the
            // array only has to exist when the count is positive.
            if (formDataAmmount > 0)
            {
                var formData = source["FormData"].AsBsonArray;
                foreach (var itemFormData in formData)
                {
                    // Entries whose Data is not a document are skipped.
                    if (!itemFormData["Data"].IsBsonDocument)
                        continue;

                    var dataDoc = itemFormData["Data"].AsBsonDocument;
                    var formId = itemFormData["FormId"].AsInt64;
                    var form = dataCache.GetFormCustomFields(formId);

                    // Forms that the cache does not return are skipped.
                    if (form == null)
                    {
                        continue;
                    }

                    // loop over fields in form
                    foreach (var formField in form.CustomFormItems)
                    {
                        // find elem with name
                        var elemWithName = dataDoc.Elements.FirstOrDefault(i => i.Name == formField.Name);
                        dynamic parsedField = reportCustomFormFieldHelper.ParseFieldAsValue(
                            formField, elemWithName, itemFormData["OrganizationId"].AsInt64, false
                        );

                        result.Add(new FormItemViewModel
                        {
                            CustomFormId = formId,
                            CustomFormName = form.Form.Name,
                            Name = formField.DisplayName,
                            Value = formField.Type == "date" ? parsedField is DateTime parsedDt ? parsedDt.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ") : parsedField?.ToString() : parsedField?.ToString(),
                            SearchName = $"{form.Form.Id}.{formField.Name}",
                            FieldType = formField.Type
                        });
                    }
                }
            }

            return result;
        }
    }
}
