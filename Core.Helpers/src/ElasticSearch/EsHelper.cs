/*
 * Turns form submissions stored as BSON into flat ElasticSearch export objects, and keeps each
 * form's map from Mongo field names to numbered ES property names. The two list methods loop over
 * forms and call ConvertSingleForm. That method loads the form's schema and ES map from the data
 * cache, picks the matching BSON element for each schema field, normalizes it by field type in
 * ParseFieldAsValue, and writes it by reflection into the FormDataES property the map names.
 * ConvertFormSchemaToEs builds a first map for a form, and UpdateEsFormSchema reconciles an
 * existing map after the schema changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Db;
using Core.Db.Mongo;
using MongoDB.Bson;
using Microsoft.EntityFrameworkCore;
using Core.Helpers;
using Core.Helpers.Automapper;
using Core.Db.ElasticSearch;
using System.Text.RegularExpressions;
using Core.Db.Models;
using Core.Helpers.General;
using Microsoft.Extensions.Logging;

namespace Core.Helpers.ElasticSearch
{
  public class EsHelper : IEsHelper
  {
    private readonly ILogger<EsHelper> _logger;
    private readonly IDataCache dataCache;
    private readonly IJsonConverter jsonConverter = null;
    public EsHelper(IDataCache dataCache, IJsonConverter jsonConverter, ILogger<EsHelper> logger)
    {
      this.dataCache = dataCache;
      this.jsonConverter = jsonConverter;
      _logger = logger;
    }

    /// <summary>
    /// Reads FormDataAmount only as a zero test. When it is zero, "FormData" is never read, so that
    /// key may be absent; otherwise the array is converted as is, whatever its length. AsInt32
    /// throws if the amount is not stored as a 32-bit int.
    /// </summary>
    public List<FormDataES> ConvertFormDataFromDoc(BsonDocument source)
    {
      List<FormDataES> formDataList = new List<FormDataES>();
      int formDataAmount = source["FormDataAmount"].AsInt32;
      if (formDataAmount == 0)
      {
        return formDataList;
      }
      else
      {
        BsonArray formArrBson = source["FormData"].AsBsonArray;
        return ConvertFormDataFromForm(formArrBson);
      }
    }

    /// <summary>
    /// Forms for which ConvertSingleForm returns null (form not cached, or a null _id) are dropped,
    /// so the result can be shorter than the input array.
    /// </summary>
    public List<FormDataES> ConvertFormDataFromForm(BsonArray formArrBson)
    {
      List<FormDataES> formDataList = new List<FormDataES>();
      foreach (var formBson in formArrBson)
      {
        FormDataES? formData = ConvertSingleForm(formBson);
        if (formData != null)
        {
          formDataList.Add(formData);
        }
      }
      return formDataList;
    }

    /// <summary>
    /// Prepares ElasticSearch export model version of FormData 
    /// </summary>
    /// <param name="formBson">Single BSON representation of FormData</param>
    /// <returns> ES export model version of FormData</returns>
    public FormDataES? ConvertSingleForm(BsonValue formBson)
    {
      // Data may be stored either as a JSON string or as an embedded document; a string such as
      // {"age": 5} is parsed into a document first.
      BsonDocument data = formBson["Data"].IsString ? BsonDocument.Parse(formBson["Data"].AsString) : formBson["Data"].AsBsonDocument;
      long formId = formBson["FormId"].AsInt64;
      CustomFormCache formCache = dataCache.GetFormCustomFields(formId); //cache form JSON and mapping since never changes
      if (formCache == null)
      {
        // A form with no cached schema cannot be mapped, so the submission is skipped instead of
        // failing the whole batch.
        return null;
      }
      else
      {
        FormDataES newFormData = new FormDataES();
        var bsonId = formBson["_id"];
        // A null _id is logged and the submission skipped; any other non-string _id makes AsString
        // below throw.
        if (bsonId is MongoDB.Bson.BsonNull)
        {
          long entityId = formBson["EntityId"].AsInt64;
          _logger.LogWarning($"Id: {entityId} Form: {formId} found Form Id set to Bson NULL. Not Converting -> Fix");
          return null;
        } else
        {
          newFormData.Id = bsonId.AsString;
        }

        newFormData.Active = formBson["Active"].AsBoolean;
        newFormData.EntityId = formBson["EntityId"].AsInt64;
        newFormData.FormId = formId;
        newFormData.FormName = formCache.Form.Name;
        newFormData.OrganizationId = formCache.Form.OrganizationId;
        newFormData.OfficeId = formBson["OfficeId"].AsInt64;
        newFormData.VisibilityId = formBson["VisibilityId"].AsInt64;
        // Iterates schema fields, not data elements, so data keys not in the schema are ignored. A
        // schema field missing from the data gets a default BsonElement, whose Name is null, which
        // is why each branch of ParseFieldAsValue tests field.Name == null.
        foreach (var formField in formCache.CustomFormItems)
        {
          var jsonData = data.Elements.FirstOrDefault(i => i.Name == formField.Name);
          // Single throws unless exactly one map entry has this Mongo field name, so the map must
          // be in step with the cached schema.
          ParseFieldAsValue(newFormData, formField, jsonData, formCache.Form.FormEsMaps.Single(i => i.FieldNameMongo == formField.Name));
        }
        return newFormData;
      }
    }

    /// <summary>
    /// Converts one BSON element to the CLR value expected by its schema type and stores it under
    /// the ES property name from the map. A schema type not listed leaves fieldValue null, so that
    /// property is set to null.
    /// </summary>
    private void ParseFieldAsValue(FormDataES newFormData, CustomFormItem schemaField, BsonElement field, FormEsMap esMap)
    {
      object? fieldValue = null;
      string esFieldName = esMap.FieldNameES;
      switch (schemaField.Type)
      {
        case "text":
        case "password":
        case "textarea":
        case "email":
          // Missing or null text becomes an empty string, not null.
          if (field.Name == null || field.Value == MongoDB.Bson.BsonNull.Value)
          {
            fieldValue = string.Empty;
          }
          else if (field.Value.BsonType == BsonType.Int32 || field.Value.BsonType == BsonType.Int64)
          {
            _logger.LogWarning($"Id: {newFormData.EntityId} Form: {newFormData.FormId} Field: {esMap.FieldNameMongo} expected string but got int.  Fix");
            fieldValue = field.Value.ToString();
          }
          else if (field.Value.BsonType == BsonType.Double)
          {
            // Doubles are rounded to a whole number: 12.0 gives "12", 12.6 gives "13";
            // Convert.ToInt64 rounds halves to even, so 12.5 gives "12".
            fieldValue = Convert.ToInt64(field.Value.AsDouble).ToString();
          }
          else
          {
            // Any other BSON type, such as a boolean or a document, makes AsString throw.
            fieldValue = field.Value.AsString;
          }
          break;
        case "number":
          if (field.Name == null)
          {
            fieldValue = null;
          }
          else if (field.Value.BsonType == BsonType.Int64)
          {
            fieldValue = field.Value == MongoDB.Bson.BsonNull.Value ? null : Convert.ToDouble(field.Value.AsInt64);
          }
          else if (field.Value.BsonType == BsonType.Double)
          {
            fieldValue = field.Value == MongoDB.Bson.BsonNull.Value ? null : field.Value.AsDouble;
          }
          else if (field.Value.BsonType == BsonType.String)
          {
            _logger.LogWarning($"Id: {newFormData.EntityId} Form: {newFormData.FormId} Field: {esMap.FieldNameMongo} expected number but got string.  Fix");
            // Parsing uses the current culture; a blank string gives null and a non-numeric string
            // throws FormatException.
            fieldValue = string.IsNullOrWhiteSpace(field.Value.AsString) ? null : Convert.ToDouble(field.Value.AsString);
          }
          else
          {
            // Reached for Int32 and for every other type not matched above: null gives null, Int32
            // is widened, and other types throw in AsInt32.
            fieldValue = field.Value == MongoDB.Bson.BsonNull.Value ? null : Convert.ToDouble(field.Value.AsInt32);
          }
          break;
        case "date":
          if (field.Name == null || field.Value == MongoDB.Bson.BsonNull.Value)
            fieldValue = null; //so it's not a UNIX day 0
          else if (field.Value.IsValidDateTime) //could be int Unix time
          {
            fieldValue = field.Value.ToUniversalTime();
          }
          else if (field.Value.IsNumeric)
          {
            // An int Unix time counts milliseconds, as a BSON date does.
            fieldValue = BsonUtils.ToDateTimeFromMillisecondsSinceEpoch(field.Value.ToInt64());
          }
          else if (string.IsNullOrWhiteSpace(field.Value.AsString))
          {
            // A blank string gives null; a value that is neither a date, a number nor a string
            // throws in AsString.
            fieldValue = null;
          }
          else
          {
            _logger.LogWarning($"Id: {newFormData.EntityId} Form: {newFormData.FormId} Field: {esMap.FieldNameMongo} expected date but got string.  Fix");
            // Convert.ToDateTime parses with the current culture, and ToUniversalTime treats an
            // unspecified kind as local time before shifting it to UTC.
            fieldValue = Convert.ToDateTime(field.Value.AsString).ToUniversalTime();
          }
          break;
        case "checkbox":
          // True only when the element exists, is not null and its string form is exactly "true";
          // missing, null or any other value gives false.
          fieldValue = field.Name == null ? false : field.Value != MongoDB.Bson.BsonNull.Value && field.Value.ToString() == "true" ? true : false;
          break;
        case "selectlist":
        case "dropdowntypeahead":
          // Stores the option's display text, not the stored option value.
          fieldValue = ParseSelectList(field, schemaField);
          break;
        case "radiobuttonlist":
          fieldValue = ParseRadioButtonList(field, schemaField);
          break;
        case "checkboxlist":
          fieldValue = ParseCheckBoxList(field, schemaField);
          break;
        case "person":
          if (field.Name == null)
          {
            fieldValue = null;
          }
          else if (field.Value.BsonType == BsonType.Int64)
          {
            fieldValue = field.Value == MongoDB.Bson.BsonNull.Value ? null : field.Value.AsInt64;
          } else if (field.Value.BsonType == BsonType.Double)
          {
            fieldValue = field.Value == MongoDB.Bson.BsonNull.Value ? null : Convert.ToInt64(field.Value.AsDouble);
          } else if (field.Value.BsonType == BsonType.String)
          {
            _logger.LogWarning($"Id: {newFormData.EntityId} Form: {newFormData.FormId} Field: {esMap.FieldNameMongo} expected long but got string.  Fix");
            // Convert.ToInt64 on a string such as "12.5" or "abc" throws FormatException; a blank
            // string gives null.
            fieldValue = string.IsNullOrWhiteSpace(field.Value.AsString) ? null : Convert.ToInt64(field.Value.AsString);
          } else
          {
            fieldValue = field.Value == MongoDB.Bson.BsonNull.Value ? null : Convert.ToInt64(field.Value.AsInt32);
          }
          break;
        case "user":
          if (field.Name == null || field.Value == MongoDB.Bson.BsonNull.Value)
          {
            // An empty list rather than null, so the ES property is always a list.
            fieldValue = new List<string>(); //set blank if no User selected
          }
          else if (field.Value.BsonType == BsonType.Int32) //can be array, cant be long
          {
            // A numeric id becomes a prefixed string: 42 gives ["user-42"].
            fieldValue = new List<string> { $"user-{Convert.ToInt64(field.Value.AsInt32)}" };
          }
          else if (field.Value.BsonType == BsonType.Int64) //can be array, cant be long
          {
            fieldValue = new List<string> { $"user-{field.Value.AsInt64}" };
          }
          else if (field.Value.BsonType == BsonType.Double) //can be array, cant be long
          {
            fieldValue = new List<string> { $"user-{Convert.ToInt64(field.Value.AsDouble)}" };
          }
          else if (field.Value.BsonType == BsonType.String) //can be array, cant be long
          {
            int n;
            bool isAInt = int.TryParse(field.Value.AsString, out n);
            // The prefix is added only when the whole string parses as an int: "42" gives
            // ["user-42"], "user-1,user-2" gives ["user-1","user-2"], and "1,2" gives ["1","2"]
            // with no prefix.
            fieldValue = ((isAInt ? "user-" : "") + field.Value.AsString).Split(',').ToList();
          }
          else if (field.Value.BsonType == BsonType.Array) //can be array, cant be long
          {
            // Every array element must be a BSON string, or AsString throws.
            fieldValue = field.Value.AsBsonArray.Select(x => x.AsString).ToList();
          }
          else
          {
            _logger.LogWarning($"Id: {newFormData.EntityId} Form: {newFormData.FormId} Field: {esMap.FieldNameMongo} expected array but got unknown.  Fix");
            fieldValue = new List<string>();
          }
          break;
      }
      // Runs for every field, so a null result overwrites the property with null.
      SetPropertyValue(newFormData, esFieldName, fieldValue);
    }

    /// <summary>
    /// Looks up a public instance property by its ES name, such as "Double3", and sets it. A name
    /// with no writable property is silently ignored, while a value whose type does not fit the
    /// property makes SetValue throw.
    /// </summary>
    private void SetPropertyValue(FormDataES newFormData, string property, object value)
    {
      System.Reflection.PropertyInfo prop = newFormData.GetType().GetProperty(property, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
      if (null != prop && prop.CanWrite)
      {
        prop.SetValue(newFormData, value, null);
      }
    }


    /// <summary>
    /// Compares the string form of the stored value with each option value, so stored int 3 matches
    /// option "3", and returns the first match's text. A missing element has a null Value and gives
    /// an empty string, as does a value no option matches.
    /// </summary>
    private string ParseSelectList(BsonElement field, CustomFormItem schemaField)
    {
      string fieldValue = string.Empty;
      if (field.Value != null && field.Value != MongoDB.Bson.BsonNull.Value)
      {
        foreach (var option in schemaField.Options)
        {
          if (option.Value == field.Value.ToString())
          {
            fieldValue = option.Text;
            break; //if no val and text set to blank
          }
        }
      }
      return fieldValue;
    }

    /// <summary>
    /// Same lookup as ParseSelectList, but detects a missing element by its null Name.
    /// </summary>
    private string ParseRadioButtonList(BsonElement field, CustomFormItem schemaField)
    {
      string fieldValue = string.Empty;
      if (field.Name != null && field.Value != MongoDB.Bson.BsonNull.Value)
      {
        foreach (var option in schemaField.Options)
        {
          if (option.Value == field.Value.ToString())
          {
            fieldValue = option.Text;
            break; //if no val and text set to blank
          }
        }
      }
      return fieldValue;
    }

    /// <summary>
    /// Builds one item per schema option, in option order. A missing element gives every option as
    /// false; a present one must be a document keyed by option value, only options whose key exists
    /// are added, and each is true only when its stored value is boolean true. A null value yields
    /// an empty list.
    /// </summary>
    private List<CheckBoxListItem> ParseCheckBoxList(BsonElement field, CustomFormItem schemaField)
    {
      var checkBoxItems = new List<CheckBoxListItem>();
      if (field.Value != MongoDB.Bson.BsonNull.Value)
      {
        foreach (var option in schemaField.Options)
        {
          if (field.Name == null)
          {
            checkBoxItems.Add(new CheckBoxListItem { Name = option.Text, Value = false });
          }
          else
          {
            foreach (var cboxItem in field.Value.AsBsonDocument)
            {
              if (option.Value == cboxItem.Name)
              {
                checkBoxItems.Add(new CheckBoxListItem { Name = option.Text, Value = cboxItem.Value == true ? true : false });
              }
            }
          }
        }
      }
      return checkBoxItems;
    }


    /// <summary>
    /// Works in two phases. First it deletes map entries whose Mongo field left the schema and
    /// saves at once if any were removed. Then it gives each new schema field the next free number
    /// for its type prefix. Removed entries stay in the local list, so their numbers still count
    /// when the next number is picked.
    /// </summary>
    public async Task UpdateEsFormSchema(TrackerContext db, Core.Db.Models.Form form)
    {
      var formFields = jsonConverter.ConvertToCustomFormItemList(form.Schema);
      var formFieldMaps = form.FormEsMaps.ToList();
      bool formEsMapDeleted = false;
      for (int i = 0; i < formFieldMaps.Count; i++)
      {
        FormEsMap esMap = formFieldMaps[i];
        if (!formFields.Exists(j => j.Name == esMap.FieldNameMongo))
        {
          db.FormEsMaps.Remove(esMap);
          formEsMapDeleted = true;
        }
      }
      if (formEsMapDeleted)
      {
        await db.SaveChangesAsync();
      }

      // Name order makes the numbering of several new fields repeatable between runs.
      foreach (CustomFormItem? formField in formFields.OrderBy(x => x.Name).ToList())
      {
        string propName = string.Empty;
        string fieldName = formField.Name;
        var formFieldMap = formFieldMaps.SingleOrDefault(b => b.FieldNameMongo == formField.Name);
        if (formFieldMap == null) //new Schema field, add to FormEsMap
        {
          switch (formField.Type)
          {
            case "text":
            case "password":
            case "textarea":
            case "email":
              propName = "String";
              break;
            case "number":
              propName = "Double";
              break;
            case "date":
              propName = "Date";
              break;
            case "checkbox":
              propName = "Bool";
              break;
            case "selectlist":
            case "dropdowntypeahead":
              propName = "SelectList";
              break;
            case "radiobuttonlist":
              propName = "RadioButtonList";
              break;
            case "checkboxlist":
              propName = "CheckBoxList";
              break;
            case "person":
              propName = "Object";
              break;
            case "user":
              propName = "StringList";
              break;
          }
          // The anchored prefix must be followed by a digit, so "StringList2" is not counted for
          // the "String" prefix.
          var reg = new Regex("^" + propName + "[0-9]+");
          int len = propName.Length;
          var numberedFormFields = formFieldMaps.Where(t => reg.IsMatch(t.FieldNameES));
          // Takes the highest numeric suffix for this prefix plus one: with String1 and String4
          // mapped, a new text field gets String5; with none, it gets String1.
          int nextFieldNum = numberedFormFields.Count() > 0 ? numberedFormFields.Select(i => int.Parse(i.FieldNameES.Substring(len))).Max() + 1 : 1;
          var formMapping = new FormEsMap() { FormId = form.Id, FieldNameMongo = formField.Name, FieldNameES = $"{propName}{nextFieldNum}" };
          form.FormEsMaps.Add(formMapping);
          // Added to the local list too, so a second new field of the same type in this loop sees
          // this number and takes the next one.
          formFieldMaps.Add(formMapping);
        }
      }
      // Persists the new entries added through form.FormEsMaps; this save runs even when nothing
      // was added.
      await db.SaveChangesAsync();
    }

    /// <summary>
    /// Builds a first map for a form from its schema, numbering each type from 1 in field-name
    /// order, so text fields "b" and "a" become String1 for "a" and String2 for "b". It neither
    /// clears existing entries nor saves; the caller persists the form.
    /// </summary>
    public void ConvertFormSchemaToEs(Core.Db.Models.Form form)
    {
      int doubleNum = 1, strNum = 1, dateNum = 1, selectListNum = 1, radioButtonNum = 1, boolNum = 1, objectNum = 1, stringListNum = 1;

      // Creates the collection when it is null, so the Add calls below do not fail on a form that
      // has no maps yet.
      if (form.FormEsMaps == null) form.FormEsMaps = new List<FormEsMap>();

      var formFields = jsonConverter.ConvertToCustomFormItemList(form.Schema);
      foreach (CustomFormItem? formField in formFields.OrderBy(x => x.Name).ToList())
      {
        string propName = string.Empty;
        string fieldName = formField.Name;
        if (string.IsNullOrWhiteSpace(formField.Name)) //some container div's have no name
          continue;
        switch (formField.Type)
        {
          case "text":
          case "password":
          case "textarea":
          case "email":
            propName = "String" + strNum++;
            break;
          case "number":
            propName = "Double" + doubleNum++;
            break;
          case "date":
            propName = "Date" + dateNum++;
            break;
          case "checkbox":
            propName = "Bool" + boolNum++;
            break;
          case "selectlist":
          case "dropdowntypeahead":
            propName = "SelectList" + selectListNum++;
            break;
          case "radiobuttonlist":
            propName = "RadioButtonList" + radioButtonNum++;
            break;
          case "checkboxlist":
            propName = "CheckBoxList" + boolNum++;
            break;
          case "person":
            propName = "Object" + objectNum++;
            break;
          case "user":
            propName = "StringList" + stringListNum++;
            break;
        }
        form.FormEsMaps.Add(new FormEsMap() { FormId = form.Id, FieldNameMongo = fieldName, FieldNameES = propName });
      }
    }
  }
}
