/*
 * Declares JSON reading and writing for models, searches and custom forms, with Fast variants
 * beside the plain read and camel-case write.
 */
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.GeneralViewModels;

namespace Core.Helpers.General;

/// <summary>
/// JSON reading and writing of models, search fields and custom form schemas.
/// </summary>
public interface IJsonConverter
{
    T ConvertToModel<T>(string str);
    T ConvertToModelFast<T>(string str);
    List<long> GetIdsFromStaticFieldList(IEnumerable<StaticField> staticFields, string selectionName, bool ignoreSelected = false);
    List<string> GetCaseOfficerIdsFromStaticFieldList(IEnumerable<StaticField> staticFields);
    /// <summary>
    /// FormHelper passes null and true here, takes every item including deleted ones, and then
    /// filters on IsDeleted itself.
    /// </summary>
    List<CustomFormItem> ConvertToCustomFormItemList(string schema, ICollection<FormItem> formItems = null, bool all = false);
    string SerializeObjectAsCamelCaseFast(object value);
    string SerializeObjectAsCamelCase(object value);
}
