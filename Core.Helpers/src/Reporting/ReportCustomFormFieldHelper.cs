/*
 * Reads custom form field values stored as BSON and fills ~...~ tags in report HTML with them.
 * ParseFieldAsValue does the core work: it interprets an element's BSON value by the schema
 * field's type string. ParseFieldValue turns that result into display text and moves dates into
 * the client's zone. SetCustomFieldsToReport walks the form data, fetches each form's schema from
 * the data cache, parses the stored JSON and replaces each field's tag through ParseFieldValue and
 * SetValueToTag. User fields resolve their keys to names through the same cache, and the
 * Task-returning members wrap synchronous results in completed tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Core.Db;
using Core.Db.Models.WorkflowUtils;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.General;
using MongoDB.Bson;

namespace Core.Helpers.Reporting
{
    public class ReportCustomFormFieldHelper : IReportCustomFormFieldHelper
    {
        /// <summary>
        /// Keys in a user field carry one of these prefixes, and a key with neither is read as a
        /// bare user id.
        /// </summary>
        private const string UserPrefix = "user-";
        private const string UserGroupPrefix = "group-";

        /// <summary>
        /// The form part may hold neither dots nor tildes, while the field part may hold dots.
        /// IgnoreCase lets "~Person." match too.
        /// </summary>
        private static readonly Regex PersonFieldTag = new Regex(@"~person\.[^.~]+\.[^~]+~", RegexOptions.IgnoreCase);

        private readonly IDataCache dataCache;
        private readonly IDateTimeHelper dateTimeHelper;

        public ReportCustomFormFieldHelper(IDataCache dataCache, IDateTimeHelper dateTimeHelper)
        {
            this.dataCache = dataCache;
            this.dateTimeHelper = dateTimeHelper;
        }

        public Task<string> ParseFieldValueAsync(CustomFormItem schemaField, BsonElement field, long timeZoneOffset, string dateFormat, long orgId, string iANAZone = "")
        {
            return Task.FromResult(ParseFieldValue(schemaField, field, timeZoneOffset, dateFormat, orgId, iANAZone));
        }

        /// <summary>
        /// The displayed value as text; a date is shown in the client's zone in the given format.
        /// </summary>
        public string ParseFieldValue(CustomFormItem schemaField, BsonElement field, long timeZoneOffset, string dateFormat, long orgId, string iANAZone = "")
        {
            var value = ParseFieldAsValue(schemaField, field, orgId, false);
            if (value is DateTime date)
                return dateTimeHelper.ConvertUTCToLocalDateTime(date, iANAZone, timeZoneOffset).ToString(dateFormat);
            // Other values use their own ToString, so a checkbox shows "True" or "False" and a
            // missing value shows empty text.
            return value?.ToString() ?? string.Empty;
        }

        public Task<object> ParseFieldAsValue(CustomFormItem schemaField, BsonElement field, long orgId)
        {
            return Task.FromResult(ParseFieldAsValue(schemaField, field, orgId, false));
        }

        /// <summary>
        /// The value of a stored field as its schema type expects it, tolerating stored values of
        /// another BSON type. A field without a name (not stored) or a BSON null counts as missing.
        /// </summary>
        public object ParseFieldAsValue(CustomFormItem schemaField, BsonElement field, long orgId, bool returnActualValsForListFields = false)
        {
            // A default BsonElement, as FirstOrDefault yields when nothing matches, has a null
            // Name and a null Value, so Name is checked before Value is read.
            var value = field.Name == null ? BsonNull.Value : field.Value;
            var missing = value.IsBsonNull;
            switch (schemaField.Type)
            {
                // Convert.ToInt64 rounds to the nearest whole number with halves going to even:
                // 3.7 gives "4", 2.5 gives "2".
                case "text":
                case "textarea":
                case "email":
                case "password":
                    // Doubles are shown as whole numbers, as the search index stores them.
                    return missing ? string.Empty : value.IsDouble ? Convert.ToInt64(value.AsDouble).ToString() : value.ToString();
                case "number":
                    return missing ? null : (double?)value.ToDouble();
                case "date":
                    // A blank string counts as no date. For a number, 86400000 gives 1970-01-02
                    // UTC.
                    if (missing || value.IsString && string.IsNullOrWhiteSpace(value.AsString))
                        return null;
                    // An int Unix time counts milliseconds, as a BSON date does.
                    return value.IsValidDateTime ? value.ToUniversalTime()
                        : value.IsNumeric ? BsonUtils.ToDateTimeFromMillisecondsSinceEpoch(value.ToInt64()) : Convert.ToDateTime(value.AsString).ToUniversalTime();
                case "checkbox":
                    // The match is case-sensitive: a BSON true or the string "true" checks the
                    // box, but the string "True" does not.
                    return !missing && value.ToString() == "true";
                case "selectlist":
                case "dropdowntypeahead":
                case "radiobuttonlist":
                    // With the flag the stored option value comes back as is. Otherwise it is
                    // mapped to its option's text, and a value matching no option gives empty
                    // text.
                    if (returnActualValsForListFields)
                        return missing ? string.Empty : value.ToString();
                    return missing ? string.Empty : schemaField.Options.FirstOrDefault(o => o.Value == value.ToString())?.Text ?? string.Empty;
                case "checkboxlist":
                    // The stored value is a document keyed by option value, and an option counts
                    // only when its key holds true. Results follow the schema's option order.
                    var selected = missing ? new List<CustomFormOptions>()
                        : schemaField.Options.Where(o => value.AsBsonDocument.TryGetValue(o.Value, out var isChecked) && isChecked == true).ToList();
                    // Raw values come back as a list, not a string, even when it is empty.
                    if (returnActualValsForListFields)
                        return selected.Select(o => o.Value).ToList();
                    return string.Join(", ", selected.Select(o => o.Text));
                case "user":
                    // For example, "user-3, group-7" gives user 3's name, then group 7's name,
                    // joined with ", ".
                    return missing ? string.Empty : string.Join(", ", UserKeys(value).Select(k => UserOrGroupName(k, orgId)));
                case "person":
                    if (missing)
                        return null;
                    // A string id is parsed, so "42" gives 42.
                    return value.IsString ? Convert.ToInt64(value.AsString) : (long?)value.ToInt64();
                default:
                    // ParseFieldValue shows this null as empty text.
                    return null;
            }
        }

        /// <summary>
        /// A user field holds "user-N" or "group-N" keys: one, a comma list, an array, or a bare
        /// user id.
        /// </summary>
        private static IEnumerable<string> UserKeys(BsonValue value)
        {
            if (value.IsBsonArray)
                return value.AsBsonArray.Select(v => v.ToString());
            if (value.IsString)
                return value.AsString.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            // Any other value is read as a number, so 42 becomes the key "42", which resolves as
            // user 42.
            return new[] { value.ToInt64().ToString() };
        }

        private string UserOrGroupName(string key, long orgId)
        {
            if (key.StartsWith(UserGroupPrefix))
                return ReturnUserGroup(long.Parse(key.Substring(UserGroupPrefix.Length)), orgId);
            return ReturnUser(long.Parse(key.StartsWith(UserPrefix) ? key.Substring(UserPrefix.Length) : key), orgId);
        }

        public Tuple<string, string> ParseTypeaheadString(string typeAhead)
        {
            return new CustomFormFieldHelper(null).ParseTypeaheadString(typeAhead);
        }

        public List<CustomReportFieldViewModel> GetCustomFormFields(TrackerContext db, long modelTypeId, long orgId, string textHead, string typeAhead = null)
        {
            return new CustomFormFieldHelper(null).GetCustomFormFields(db, modelTypeId, orgId, textHead, typeAhead);
        }

        public string SetValueToTag(string html, string tag, string value)
        {
            // Every occurrence is replaced case-sensitively, and a null value removes the tag.
            return html.Replace(tag, value ?? string.Empty);
        }

        /// <summary>
        /// Replaces each tag ~{typeName}.{form name}.{field display name}~ with the field's value
        /// from the form data.
        /// </summary>
        public Task<string> SetCustomFieldsToReport(List<FormDatumMongo> formDataVmMongoList, string typeName,
            string html, long userId, long orgId, long timeZoneOffset, string iANAZone, string dateFormat, string clpRestrictedMessage)
        {
            foreach (var formDatum in formDataVmMongoList)
            {
                // A skipped datum leaves its form's tags in the HTML.
                var form = dataCache.GetFormCustomFields(formDatum.FormId);
                if (form == null || string.IsNullOrWhiteSpace(formDatum.Data))
                    continue;

                var data = BsonDocument.Parse(formDatum.Data);
                foreach (var field in form.CustomFormItems)
                {
                    var element = data.Elements.FirstOrDefault(e => e.Name == field.Name);
                    // Once a tag is replaced, later data of the same form find it gone, so the
                    // first datum wins. Names are resolved in the datum's own organization.
                    html = SetValueToTag(html, $"~{typeName}.{form.Form.Name}.{field.DisplayName}~",
                        ParseFieldValue(field, element, timeZoneOffset, dateFormat, formDatum.OrganizationId, iANAZone));
                }
            }
            return Task.FromResult(html);
        }

        /// <summary>
        /// The distinct person custom field tags ~person.{form}.{field}~ in the HTML.
        /// </summary>
        public List<CustomReportFieldViewModel> ExtractPersonCustomFieldsFromHtml(string html)
        {
            // Distinct compares exact text, so tags differing only in case are both kept.
            return PersonFieldTag.Matches(html).Select(m => m.Value).Distinct().Select(tag =>
            {
                // Splitting into at most three parts keeps dots in the field name:
                // "~person.Intake.Date.of.birth~" gives form "Intake" and field "Date.of.birth".
                var parts = tag.Trim('~').Split('.', 3);
                return new CustomReportFieldViewModel { CustomFormName = parts[1], FieldName = parts[2], Text = tag };
            }).ToList();
        }

        public string ReturnUser(long id, long orgId)
        {
            return dataCache.GetUser(id, orgId);
        }

        public string ReturnUserGroup(long id, long orgId)
        {
            // A group name the cache lacks becomes empty text, while ReturnUser passes the cache's
            // result through unchanged.
            return dataCache.GetUserGroupName(id, orgId) ?? string.Empty;
        }
    }
}
