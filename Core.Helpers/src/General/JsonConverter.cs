/*
 * Wraps Newtonsoft.Json and System.Text.Json behind one interface to read search queries,
 * static-field selections and form schemas, and to write objects back to JSON. Most methods are
 * stateless conversions. ConvertToDynamicFieldType is the only one that touches the database: it
 * opens its own context, loads a form's schema text and passes it through
 * ConvertToCustomFormItemList to find a single field. The selection helpers reuse ConvertToModel
 * to parse the JSON stored in a StaticField's Model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Db;
using Core.Db.Models;
using Core.Helpers.GeneralViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JsonSerializer = System.Text.Json.JsonSerializer;
using JsonSerializerOptions = System.Text.Json.JsonSerializerOptions;
using Core.Db.Mongo;

namespace Core.Helpers.General;

public class JsonConverter : IJsonConverter
{
    /// <summary>
    /// Shared by every ConvertToModelFast call; case-insensitive matching lets camelCase JSON fill
    /// PascalCase properties.
    /// </summary>
    private static readonly JsonSerializerOptions fastOptions = new() {PropertyNameCaseInsensitive = true};
    /// <summary>
    /// Used only for SerializeObjectAsCamelCaseFast, so output property names are camelCase.
    /// </summary>
    private static readonly JsonSerializerOptions fastCamelCaseOptions = new() {PropertyNameCaseInsensitive = true, PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase};
    /// <summary>
    /// Each database-using call creates and disposes its own context from this factory.
    /// </summary>
    private readonly Func<TrackerContext> _dbFactory;

    public JsonConverter(Func<TrackerContext> dbFactory)
    {
        _dbFactory = dbFactory;
    }

    public TSearchVM GetSearchViewModel<TSearchVM>(string query)
    {
        // DateParseHandling.None keeps date-like strings as raw text, so the view model's own
        // property types decide how they are read.
        var reader = new JsonTextReader(new StringReader(query)) {DateParseHandling = DateParseHandling.None};
        return JObject.Load(reader).ToObject<TSearchVM>();
    }

    public T ConvertToModel<T>(string str)
    {
        return JsonConvert.DeserializeObject<T>(str);
    }

    /// <summary>
    /// Returns null, not an empty list, when no field has that name or its Model is null. When
    /// ignoreSelected is true, every Id is returned whether selected or not.
    /// </summary>
    public List<long> GetIdsFromStaticFieldList(IEnumerable<StaticField> staticFields, string selectionName, bool ignoreSelected = false)
    {
        var staticField = staticFields.FirstOrDefault(s => s.FieldName == selectionName);
        List<long> ids = null;
        if (staticField is {Model: { }})
            ids = ConvertToModel<MultipleSelectionViewModel[]>(staticField.Model.ToString()).Where(x => x.Selected || ignoreSelected).Select(x => x.Id).ToList();
        return ids;
    }


    /// <summary>
    /// Ids are built as Type-Id, so Type "User" with Id 5 gives "User-5". The result is null when
    /// the field is missing, its Model is null, or Items is null or empty.
    /// </summary>
    public List<string> GetCaseOfficerIdsFromStaticFieldList(IEnumerable<StaticField> staticFields)
    {
        var staticField = staticFields.FirstOrDefault(s => s.FieldName == "CaseOfficers");
        List<string> caseOfficerIds = null;
        if (staticField is {Model: { }})
        {
            var caseOfficerModel = ConvertToModel<CaseOfficerSearchViewModel>(staticField.Model.ToString());

            if (caseOfficerModel is {Items: { }} && caseOfficerModel.Items.Any())
                caseOfficerIds = caseOfficerModel.Items.Select(officer => $"{officer.Type}-{officer.Id}").ToList();
        }

        return caseOfficerIds;
    }

    public CustomFormItem ConvertToDynamicFieldType(SearchFormField field)
    {
        using var dbContext = _dbFactory();
        // Single throws when no form has the field's FormId.
        var schema = dbContext.Forms.Single(i => i.Id == field.FormId);

        // Deleted fields are filtered out first, so this is null for a field that is deleted or
        // not in the schema.
        return ConvertToCustomFormItemList(schema.Schema).SingleOrDefault(i => i.Name == field.Name);
    }

    /// <summary>
    /// The schema must be a JSON object with a "fields" array. Unless all is true, fields marked
    /// IsDeleted are dropped.
    /// </summary>
    public List<CustomFormItem> ConvertToCustomFormItemList(string schema, ICollection<FormItem> formItems = null,bool all = false)
    {
        var customFormFields = JObject.Parse(schema)["fields"].ToObject<List<CustomFormItem>>();

        if (customFormFields.Any() && !all)
            customFormFields = customFormFields.Where(k => !k.IsDeleted).ToList();
        if (formItems != null)
        {
            foreach (var formField in customFormFields)
                if (formField.Type == "dropdowntypeahead")
                {
                    // Names are compared ignoring case. SingleOrDefault throws if two form items
                    // differ only by case.
                    var formItem = formItems.Where(i => i.Name.ToLower() == formField.Name.ToLower()).SingleOrDefault();
                    if (formItem is {FormOptions: { }})
                    {
                        // Only dropdowntypeahead fields get their options replaced, taken from the
                        // matching form item.
                        formField.Options = formItem.FormOptions.Select(o => new CustomFormOptions {Value = o.Value, Text = o.Text}).ToList();
                    }
                }
        }

        return customFormFields;
    }

    public T ConvertToModelFast<T>(string str)
    {
        return JsonSerializer.Deserialize<T>(str, fastOptions);
    }

    public string SerializeObjectAsCamelCaseFast(object value)
    {
        return JsonSerializer.Serialize(value, fastCamelCaseOptions);
    }

    public string SerializeObjectAsCamelCase(object value)
    {
        return JsonConvert.SerializeObject(value, new JsonSerializerSettings
        {
            ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
        });
    }

    public string SerializeObject(object value)
    {
        return JsonConvert.SerializeObject(value);
    }

    public JObject Parse(string model)
    {
        return JObject.Parse(model);
    }

    public string ParseObject(string model)
    {
        // Parses and re-renders the JSON, then strips Environment.NewLine sequences so the text
        // fits on one line.
        return JsonConvert.DeserializeObject(model).ToString().Replace(Environment.NewLine, string.Empty);
    }

    /// <summary>
    /// Null gives an empty dictionary. Otherwise the object is round-tripped through JSON, so its
    /// serialized property names become the keys and each value must convert to TValue.
    /// </summary>
    public Dictionary<string, TValue> ToDictionary<TValue>(object obj)
    {
        if (obj == null)
            return new Dictionary<string, TValue>();

        var sourceJson = JsonConvert.SerializeObject(obj);
        var sourceDictionary = JsonConvert.DeserializeObject<Dictionary<string, TValue>>(sourceJson);

        return sourceDictionary;
    }
}
