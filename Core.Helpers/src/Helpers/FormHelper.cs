using Core.Db;
using Core.Db.Models;
using Core.Db.Models.Enums;
using Core.Helpers.General;
using Microsoft.EntityFrameworkCore;
using MongoDB.Bson;
using Newtonsoft.Json;

namespace Core.Helpers.Helpers
{
    public class FormHelper : IFormHelper
    {
        private readonly Func<TrackerContext> dbFactory;
        private readonly IJsonConverter jsonConverter;

        public FormHelper(Func<TrackerContext> dbFactory, IJsonConverter jsonConverter)
        {
            this.dbFactory = dbFactory;
            this.jsonConverter = jsonConverter;
        }

        /// <summary>
        /// The stored value of a task form field, read from the column its field type uses; lists,
        /// users and people are kept serialized.
        /// </summary>
        public object GetFormFieldValue(TskFormValue value)
        {
            switch (value.FieldType)
            {
                case FormFieldType.Number:
                    return value.NumberField;
                case FormFieldType.Date:
                    return value.DateField;
                case FormFieldType.Checkbox:
                    return value.BoolField;
                case FormFieldType.CheckBoxList:
                case FormFieldType.User:
                case FormFieldType.Person:
                    return value.ObjectSerializedField == null ? null : JsonConvert.DeserializeObject(value.ObjectSerializedField);
                default:
                    return value.StringField;
            }
        }

        /// <summary>
        /// Removes from each form entry's Data the fields its form marks as deleted. Data is a
        /// document or a JSON string, and stays what it was. Entries of forms the organization
        /// cannot use are left as they are.
        /// </summary>
        public async Task RemoveDeletedFields(BsonArray forms, long orgId)
        {
            var formIds = forms.Select(f => f["FormId"].ToInt64()).Distinct().ToList();
            Dictionary<long, List<string>> deletedFields;
            using (var db = dbFactory())
            {
                var schemas = await db.Forms.Where(f => formIds.Contains(f.Id) && (f.OrganizationId == orgId || f.IsSharedForm))
                    .Select(f => new { f.Id, f.Schema }).ToListAsync();
                deletedFields = schemas.ToDictionary(f => f.Id,
                    f => jsonConverter.ConvertToCustomFormItemList(f.Schema, null, true).Where(i => i.IsDeleted).Select(i => i.Name).ToList());
            }

            foreach (var form in forms.Select(f => f.AsBsonDocument))
            {
                if (!deletedFields.TryGetValue(form["FormId"].ToInt64(), out var names) || names.Count == 0)
                    continue;

                var isString = form["Data"].IsString;
                var data = isString ? BsonDocument.Parse(form["Data"].AsString) : form["Data"].AsBsonDocument;
                names.ForEach(n => data.Remove(n));
                if (isString)
                    form["Data"] = data.ToJson();
            }
        }
    }
}
