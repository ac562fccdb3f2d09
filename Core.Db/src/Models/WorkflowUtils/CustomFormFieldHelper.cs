/*
 * Lists an organization's custom form fields by reading each form's JSON schema from the database.
 * A typeahead string such as "Form > Field" is split by ParseTypeaheadString: the form part
 * filters forms by name and the field part filters fields by display name. The list overload opens
 * its own context and delegates to the overload taking a caller-owned context; the workflow
 * overload turns those rows into Field objects, and GetCustomFormFieldValues returns one
 * select-like field's options.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Core.Db.Helpers;
using Core.Db.Mongo;

namespace Core.Db.Models.WorkflowUtils
{
    public class CustomFormFieldHelper : ICustomFormFieldHelper
    {
        /// <summary>
        /// Yields a new context per call; each method that invokes it disposes that context before
        /// returning.
        /// </summary>
        private readonly Func<TrackerContext> _dbFactory;
        /// <summary>
        /// Separates form name from field name in typeahead input and in the generated display
        /// Name.
        /// </summary>
        public const char FormToFieldSeparator = '>';

        public CustomFormFieldHelper(Func<TrackerContext> dbFactory)
        {
            _dbFactory = dbFactory;
        }

        public IEnumerable<Field> GetCustomFormFields(long organizationId, WorkflowTypeEnum workflowType, string typeAhead)
        {
            var fields = new List<Field>();

            // Model type comes from the workflow type; "customFields" only prefixes each row's
            // Text token, which this method ignores.
            GetCustomFormFields((long)workflowType.ToModelType(), organizationId, "customFields",
                    typeAhead : typeAhead)
                .ForEach(x =>
                {
                    var fieldType = GetFieldType(x.FieldType);
                    // Fields whose schema type GetFieldType does not recognize are left out of the
                    // result.
                    if(!fieldType.HasValue) return;
                    fields.Add(new CustomFormField()
                    {
                        Name = x.Name,
                        CustomFormId = x.CustomFormId,
                        FieldType = fieldType.Value,
                        PropertyIdName = x.FieldName,
                        IsCheckboxList = x.FieldType == "checkboxlist",
                    });
                });

            return fields;
        }

        /// <summary>
        /// Maps a schema type, ignoring case, to an HTML input kind; "TextArea" gives Text, while
        /// blank or unlisted types such as "slider" give null.
        /// </summary>
        private HtmlFieldType? GetFieldType(string fieldType)
        {
            if (string.IsNullOrWhiteSpace(fieldType)) return null;

            switch (fieldType.ToLower())
            {
                case "number":
                    return HtmlFieldType.Number;
                case "text":
                case "email":
                case "password":
                case "textarea":
                    return HtmlFieldType.Text;
                case "checkbox":
                    return HtmlFieldType.Bool;
                case "radiobuttonlist":
                case "selectlist":
                case "dropdowntypeahead":
                case "checkboxlist":
                    return HtmlFieldType.Select;
                case "date":
                    return HtmlFieldType.Date;
                case "user":
                    return HtmlFieldType.UsersAndGroups;
                case "person":
                    return HtmlFieldType.Person;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the options of one select-like field named by "Form &gt; Field"; an unknown
        /// form, unknown display name or non-select type yields an empty list.
        /// </summary>
        public IEnumerable<NameValueType> GetCustomFormFieldValues (string typeAhead)
        {
            var list = new List<NameValueType>();

            var parsedTypeahead = ParseTypeaheadString(typeAhead);

            using (var db = _dbFactory.Invoke())
            {
                // The form name must match exactly; FormItems and their options are loaded so
                // typeahead dropdowns can take their choices from them.
                var form = db.Forms.Include(x => x.FormItems).ThenInclude(i => i.FormOptions).SingleOrDefault(i => i.Name == parsedTypeahead.Item1);
                if (form == null) return list;

                var fields = JObject.Parse(form.Schema)["fields"].ToObject<List<CustomFormItem>>();
                foreach (var field in fields)
                {
                    // Dropdown typeahead fields take their options from the form item whose name
                    // matches case-insensitively, replacing any options held in the schema.
                    if (field.Type == "dropdowntypeahead" && form.FormItems != null)
                    {
                        var finalField = form.FormItems.Where(i => i.Name.ToLower() == field.Name.ToLower()).SingleOrDefault();
                        if (finalField != null && finalField.FormOptions != null)
                        {
                            field.Options = finalField.FormOptions.Select(o => new Mongo.CustomFormOptions() { Value = o.Value, Text = o.Text }).ToList();
                        }
                    }
                }

                // Unlike in the list lookup, the field is matched on its exact display name.
                var finalCustomFormField = fields.SingleOrDefault(i => i.DisplayName == parsedTypeahead.Item2);
                if (finalCustomFormField == null) return list;

                var fieldType = GetFieldType(finalCustomFormField.Type);
                if (!fieldType.HasValue || fieldType.Value != HtmlFieldType.Select) return list;

                return finalCustomFormField.Options.Select(x => new NameValueType { Name = x.Text, Value = x.Value });
            }
        }

        public List<CustomReportFieldViewModel> GetCustomFormFields(long modelTypeId, long orgId, string textHead, string typeAhead = null)
        {
            using (var db = _dbFactory.Invoke())
            {
                return GetCustomFormFields(db, modelTypeId, orgId, textHead, typeAhead);
            }
        }

        /// <summary>
        /// The same lookup on a context the caller owns.
        /// </summary>
        public List<CustomReportFieldViewModel> GetCustomFormFields(TrackerContext db, long modelTypeId, long orgId, string textHead, string typeAhead = null)
        {
            var fields = new List<CustomReportFieldViewModel>();

            {
                // Candidate forms: owned by the organization or shared, activated for it through
                // an active OrganizationForms row, and of the given model type.
                var forms = (from f in db.Forms
                             join of in db.OrganizationForms on f.Id equals of.FormId
                             where ((f.OrganizationId == orgId || f.IsSharedForm) && of.OrganizationId == orgId && of.IsActive == true)
                                && f.ModelTypeId == modelTypeId
                             select f);

                // Null parts mean no filtering when no typeahead is given.
                var parsedTypeAhead = new Tuple<string, string>(null, null);
                if (!string.IsNullOrWhiteSpace(typeAhead))
                {
                    parsedTypeAhead = ParseTypeaheadString(typeAhead);

                    if (!string.IsNullOrWhiteSpace(parsedTypeAhead.Item1))
                    {
                        // A form part alone, e.g. "Int", keeps forms whose name starts with it;
                        // with a field part, e.g. "Intake > Ag", the name must equal "Intake",
                        // both ignoring case.
                        if (string.IsNullOrWhiteSpace(parsedTypeAhead.Item2))
                            forms = forms.Where(i => i.Name.ToLower().StartsWith(parsedTypeAhead.Item1.ToLower()));
                        else 
                        {
                            forms = forms.Where(i => i.Name.ToLower() == parsedTypeAhead.Item1.ToLower());
                        }
                    }
                }

                // Ordering by form name, then by display name below, groups the output by form.
                var result = forms.OrderBy(i => i.Name).ToList();

                foreach (var form in result)
                {
                    // Each form's Schema is JSON whose "fields" array holds the field definitions.
                    var customFormFields = JObject.Parse(form.Schema)["fields"].ToObject<List<CustomFormItem>>();

                    // Keeps fields whose display name starts with the field part, ignoring case.
                    if (!string.IsNullOrWhiteSpace(parsedTypeAhead.Item2))
                        customFormFields = customFormFields.Where(i => i.DisplayName.ToLower().StartsWith(parsedTypeAhead.Item2.ToLower())).ToList();

                    // For form "Intake", field "Age" and textHead "customFields", Name is "Intake
                    // > Age" and Text is "~customFields.Intake.Age~".
                    fields.AddRange(customFormFields.OrderBy(i => i.DisplayName).Select(x => new CustomReportFieldViewModel
                    {
                        CustomFormId = form.Id,
                        CustomFormName = form.Name,
                        FieldName = x.DisplayName,
                        FieldType = x.Type,
                        Name = $"{form.Name} {FormToFieldSeparator} {x.DisplayName}",
                        Text = $"~{textHead}.{form.Name}.{x.DisplayName}~"
                    }).ToList());
                }
            }

            return fields;
        }

        /// <summary>
        /// Splits "Intake &gt; Age" into ("Intake", "Age"), trimmed; input without '&gt;' comes
        /// back whole with an empty field part, and text after a second '&gt;' is dropped.
        /// </summary>
        public Tuple<string, string> ParseTypeaheadString(string typeAhead)
        {
            if (!typeAhead.Contains(">"))
            {
                return Tuple.Create(typeAhead, string.Empty);
            }
            else
            {
                var split = typeAhead.Split(FormToFieldSeparator).Select(i => i.Trim()).ToArray();
                return Tuple.Create(split[0], split[1]);
            }
        }
    }
}
