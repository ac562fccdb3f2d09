/*
 * Walks each submitted form, then each key and value in it. It finds the form among the
 * organization's forms and the shared forms, and reads the field definitions from the form's JSON
 * schema. It gets or creates the task's TskForm and TskFormValue, and hands the value to SetValue,
 * which fills the one typed column that matches the field's type. The value's text is read through
 * IFormHelper.GetFormFieldValue before and after the write, so the change log compares what
 * readers of the task will see. ValueText turns JsonElement, date and plain values into invariant
 * text before they are parsed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Core.Db;
using Core.Db.Models;
using Core.Db.Models.Enums;
using Core.Db.Mongo;
using Core.Helpers.Exceptions;
using Core.Helpers.Helpers;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Core.Helpers.Tasks
{
    /// <summary>
    /// Writes the custom form values of a task update onto the tracked task, in the column that
    /// IFormHelper.GetFormFieldValue reads for the field's type. The caller saves.
    /// </summary>
    public class FormTaskHelper : IFormTaskHelper
    {
        private readonly IFormHelper _formHelper;

        public FormTaskHelper(IFormHelper formHelper)
        {
            _formHelper = formHelper;
        }

        /// <summary>
        /// Returns one "&lt;field&gt; was changed from "old" to "new"&lt;br&gt;" line per changed
        /// value, "" when nothing changed. Throws FormDataInvalidException for an unknown form or
        /// field, or a value that does not fit its field; values already written stay on the task.
        /// </summary>
        public async Task<string> SaveTaskFormData(TrackerContext db, Tsk taskFromDb, EditedTaskBasicInfo taskUpdate, long userId, long organizationId, long officeId, long languageTemplateId)
        {
            var log = string.Empty;

            foreach (var formDatum in taskUpdate.FormData)
            {
                // A form that belongs to another organization and is not shared is handled the
                // same as a form id that does not exist.
                var form = await db.Forms.SingleOrDefaultAsync(f => f.Id == formDatum.FormId && (f.OrganizationId == organizationId || f.IsSharedForm));
                if (form == null)
                {
                    throw new FormDataInvalidException($"Form {formDatum.FormId} not found");
                }

                // The schema is parsed again for every submitted form. Its "fields" array gives
                // the Name, Type and DisplayName that each submitted key is checked against.
                var fields = JObject.Parse(form.Schema)["fields"].ToObject<List<CustomFormItem>>();

                // The task may come without forms, and a form row without values, so both
                // collections are created before any lookup.
                taskFromDb.Forms ??= new List<TskForm>();
                // A task keeps one TskForm per form id, so a form submitted again reuses its
                // existing row and values.
                var tskForm = taskFromDb.Forms.FirstOrDefault(f => f.FormId == form.Id);
                if (tskForm == null)
                {
                    tskForm = new TskForm { FormId = form.Id, FormValues = new List<TskFormValue>() };
                    taskFromDb.Forms.Add(tskForm);
                }
                tskForm.FormValues ??= new List<TskFormValue>();

                foreach (var (key, value) in formDatum.Data)
                {
                    // Keys are matched to field Names exactly; the DisplayName is used only in the
                    // log.
                    var field = fields.FirstOrDefault(f => f.Name == key)
                                ?? throw new FormDataInvalidException($"Field {key} not found in form {form.Name}");

                    var formValue = tskForm.FormValues.FirstOrDefault(v => v.FieldName == key);
                    // The old text is read before SetValue clears the columns. A value set for the
                    // first time starts from "", so it is logged unless its new text is also
                    // empty.
                    var oldText = formValue == null ? string.Empty : _formHelper.GetFormFieldValue(formValue)?.ToString() ?? string.Empty;
                    if (formValue == null)
                    {
                        formValue = new TskFormValue { FieldName = key };
                        tskForm.FormValues.Add(formValue);
                    }

                    // The schema type is matched to FormFieldType ignoring case. A type with no
                    // matching member throws ArgumentException from Enum.Parse, which SetValue's
                    // catch does not turn into FormDataInvalidException.
                    SetValue(formValue, Enum.Parse<FormFieldType>(field.Type, true), value, form.Name);

                    var newText = _formHelper.GetFormFieldValue(formValue)?.ToString() ?? string.Empty;
                    // Only a change in the read-back text is logged, so resubmitting a value that
                    // reads back the same adds nothing.
                    if (oldText != newText)
                    {
                        log += $"{field.DisplayName} was changed from \"{oldText}\" to \"{newText}\"<br>";
                    }
                }
            }

            return log;
        }

        /// <summary>
        /// The FieldType is always rewritten and the field keeps one filled column, so the value
        /// follows the field's current type in the schema.
        /// </summary>
        private static void SetValue(TskFormValue formValue, FormFieldType fieldType, object value, string formName)
        {
            var text = ValueText(value);

            // Every typed column is cleared first, so a value stored under an earlier type of the
            // field does not linger beside the new one.
            formValue.FieldType = fieldType;
            formValue.StringField = null;
            formValue.NumberField = null;
            formValue.DateField = null;
            formValue.BoolField = null;
            formValue.ObjectSerializedField = null;

            try
            {
                switch (fieldType)
                {
                    case FormFieldType.Number:
                        // A null or empty text clears the number. Otherwise it is parsed with the
                        // invariant culture, where "." is the decimal point, and text such as
                        // "abc" throws FormatException.
                        formValue.NumberField = string.IsNullOrEmpty(text) ? null : double.Parse(text, CultureInfo.InvariantCulture);
                        break;
                    case FormFieldType.Date:
                        // A date without an offset is given the server's local offset by
                        // DateTimeOffset.Parse.
                        formValue.DateField = string.IsNullOrEmpty(text) ? null : DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
                        break;
                    case FormFieldType.Checkbox:
                        // bool.Parse accepts "true" and "false" in any case. "1" or "yes" throws
                        // FormatException and is reported as invalid.
                        formValue.BoolField = string.IsNullOrEmpty(text) ? null : bool.Parse(text);
                        break;
                    case FormFieldType.CheckBoxList:
                    case FormFieldType.User:
                    case FormFieldType.Person:
                        // These types keep the whole value as JSON. A JsonElement keeps the raw
                        // text it arrived with, while any other value is serialized by Newtonsoft,
                        // so a plain null is stored as "null".
                        formValue.ObjectSerializedField = value is JsonElement element ? element.GetRawText() : JsonConvert.SerializeObject(value);
                        break;
                    default:
                        // Text and every other field type store the text as it is, and null for a
                        // JSON null.
                        formValue.StringField = text;
                        break;
                }
            }
            catch (FormatException)
            {
                // Only FormatException from the parses above is turned into the form error. The
                // columns stay cleared and FieldType stays set when this is thrown.
                throw new FormDataInvalidException($"Value \"{text}\" of field {formValue.FieldName} in form {formName} is not valid");
            }
        }

        /// <summary>
        /// Values arrive as JsonElement from System.Text.Json or as plain values.
        /// </summary>
        private static string ValueText(object value) => value switch
        {
            JsonElement { ValueKind: JsonValueKind.Null } => null,
            JsonElement { ValueKind: JsonValueKind.String } element => element.GetString(),
            JsonElement element => element.GetRawText(),
            DateTime date => date.ToString("o", CultureInfo.InvariantCulture),
            DateTimeOffset date => date.ToString("o", CultureInfo.InvariantCulture),
            _ => Convert.ToString(value, CultureInfo.InvariantCulture)
        };
    }
}
