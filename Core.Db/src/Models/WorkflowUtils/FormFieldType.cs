/*
 * Workflow field helpers: an HTML field type enum and two contracts. One lists custom form fields
 * and their values by typeahead text; the other validates a workflow and checks which operations
 * suit a field type.
 */
using System.Collections.Generic;
using Core.Db.Helpers;
using Core.Db.Models;

namespace Core.Db.Models.WorkflowUtils
{
    public enum HtmlFieldType
    {
        Bool = 0, 
        Text = 1,
        Number = 2,
        Date = 3,
        Select = 4,
        Person = 5,
        User = 6,
        /// <summary>
        /// UsersAndGroups and StorageLocation take the implicit values 7 and 8.
        /// </summary>
        UsersAndGroups,
        StorageLocation,
    }

    public interface ICustomFormFieldHelper
    {
        IEnumerable<Field> GetCustomFormFields(long organizationId, WorkflowTypeEnum workflowType, string typeAhead);

        IEnumerable<NameValueType> GetCustomFormFieldValues(string typeAhead);
    }

    public interface IWorkflowValidator
    {
        string Validate(Workflow workflow, long userId, long selectedOrgId, TrackerContext db);

        bool IsOperationOnTypeValid(HtmlFieldType type, MatchingOperationEnum operation);
    }
}
