/*
 * Supports custom form fields in reports. It turns BSON elements into text or values guided by a
 * CustomFormItem schema entry, lists a model type's custom fields, and puts values into HTML
 * report templates. Parsing comes in synchronous and async pairs. The string-returning forms take
 * a time zone offset, a date format and an optional IANA zone name that defaults to empty.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Db;
using Core.Db.Mongo;
using MongoDB.Bson;

namespace Core.Helpers.Reporting
{
    public interface IReportCustomFormFieldHelper
    {
        Task<string> ParseFieldValueAsync(CustomFormItem schemaField, BsonElement field, long timeZoneOffset, string dateFormat, long orgId, string iANAZone = "");
        string ParseFieldValue(CustomFormItem schemaField, BsonElement field, long timeZoneOffset, string dateFormat, long orgId, string iANAZone = "");
        Task<object> ParseFieldAsValue(CustomFormItem schemaField, BsonElement field, long orgId);
        /// <summary>
        /// Unlike the async overload above, this one adds a returnActualValsForListFields flag that
        /// defaults to false.
        /// </summary>
        object ParseFieldAsValue(CustomFormItem schemaField, BsonElement field, long orgId, bool returnActualValsForListFields = false);
        /// <summary>
        /// Maps one typeahead string to a pair of strings.
        /// </summary>
        Tuple<string,string> ParseTypeaheadString(string typeAhead);
        /// <summary>
        /// Synchronous and takes the caller's TrackerContext; typeAhead is optional and null by
        /// default.
        /// </summary>
        List<CustomReportFieldViewModel> GetCustomFormFields(TrackerContext db, long modelTypeId, long orgId, string textHead, string typeAhead = null);
        string SetValueToTag(string html, string tag, string value);

        /// <summary>
        /// Takes a list of Mongo form data and the report HTML, plus user, organization, time zone,
        /// date format and a CLP-restricted message, and returns the resulting string
        /// asynchronously.
        /// </summary>
        Task<string> SetCustomFieldsToReport(List<FormDatumMongo> formDataVmMongoList, string typeName,
            string html, long userId, long orgId, long timeZoneOffset, string iANAZone, string dateFormat, string clpRestrictedMessage);

        List<CustomReportFieldViewModel> ExtractPersonCustomFieldsFromHtml(string html);
        /// <summary>
        /// ReturnUser and ReturnUserGroup both map an id within an organization to a string.
        /// </summary>
        string ReturnUser(long id, long orgId);
        string ReturnUserGroup(long id, long orgId);
    }
}
