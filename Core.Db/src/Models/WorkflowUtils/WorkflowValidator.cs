/*
 * Checks a Workflow and returns a message for the first rule it breaks, or an empty string when
 * every check passes. The checks run in a fixed order: name, execution trigger, each record
 * selection filter, recipients, actions, tags, office scope and access, then task template, and
 * the first failure ends the run. Built-in field names are checked against the Fields lists for
 * the workflow's type, custom form field names through the injected helper, and offices and users
 * through the TrackerContext passed to each call. IsOperationOnTypeValid decides which matching
 * operations a field type allows, for both kinds of filter.
 */
using Microsoft.EntityFrameworkCore;

namespace Core.Db.Models.WorkflowUtils;

public class WorkflowValidator : IWorkflowValidator
{
    private readonly ICustomFormFieldHelper customFormFieldHelper;

    /// <summary>
    /// A custom field reference is rejected unless it contains this character, so a plain built-in
    /// field name fails before the helper is asked.
    /// </summary>
    public const char FormToFieldSeparator = '>';

    public WorkflowValidator(ICustomFormFieldHelper customFormFieldHelper)
    {
        this.customFormFieldHelper = customFormFieldHelper;
    }

    /// <summary>
    /// Dereferences workflow and its WorkflowFilters without null checks, and does the same with
    /// ExecutionTransactions, TagsSelected and OfficesSelected when the matching options are set;
    /// UsersSelected and UserGroupsSelected are the only collections tested for null.
    /// </summary>
    public string Validate(Workflow workflow, long userId,long selectedOrgId, TrackerContext db)
    {
        if (String.IsNullOrEmpty(workflow.Name))
            return "Name can not be empty";

        // Any type other than Items is validated against the case fields.
        var fields = workflow.Type == WorkflowTypeEnum.Items
            ? Fields.GetItemFields()
            : Fields.GetCaseFields();

        if (workflow.ExecutionType == ExecutionTypeEnum.FieldEdited)
        {
            if (string.IsNullOrWhiteSpace(workflow.ExecutionEditedFieldName))
                return "Field name can not be empty when Execution type is based on Field";

            // Names are compared exactly, so 'Recovery Date' matches but 'recovery date' or
            // 'RecoveryDate' does not.
            if (fields.All(i => i.Name != workflow.ExecutionEditedFieldName))
                return "Field name not selected and excution type is set to edited field";
        }

        if (workflow.ExecutionType == ExecutionTypeEnum.CustomFieldEdited)
        {
            if(string.IsNullOrWhiteSpace(workflow.ExecutionEditedFieldName) || !(workflow.ExecutionEditedFieldName.Contains(FormToFieldSeparator)))
                return "Custom field must be selectd when execution type is based on Field";
                
            // The helper receives the full selected name. SingleOrDefault then requires an exact
            // name match and throws if the helper returns two fields with that name.
            var fieldsCollection = customFormFieldHelper.GetCustomFormFields(selectedOrgId, workflow.Type, workflow.ExecutionEditedFieldName);
            var customFieldFound = fieldsCollection.SingleOrDefault(i => i.Name == workflow.ExecutionEditedFieldName);
            if(customFieldFound == null)
                return "Custom field not found (execution type is based on Custom Field)";
        }

        if (workflow.ExecutionType == ExecutionTypeEnum.Transaction)
        {
            if (!(workflow.ExecutionTransactions.Any()))
                return "No Transaction was selected and excution type is set to Transaction";
        }

        // Filters are checked in list order and reported with one-based numbers, so the third
        // filter shows as 'filter No.3'; filters with any other selection type pass without
        // checks.
        for (int i = 0; i < workflow.WorkflowFilters.Count; i++)
        {
            WorkflowFilter filter = workflow.WorkflowFilters[i];
            if (filter.RecordSelectionFilter == RecordSelectionFilterEnum.Criteria)
            {
               
                if (string.IsNullOrWhiteSpace(filter.RecordSelectionFilterFieldName))
                    return $"No criteria field provided at filter No.{i + 1}";

                // The operation is nullable, and it is checked here before .Value is read below.
                if (filter.RecordSelectionFilterMatchingOperation == null)
                    return $"No critera specified for field {filter.RecordSelectionFilterFieldName} at filter No.{i+1}";

                var criteriaField = fields.SingleOrDefault(i => i.Name == filter.RecordSelectionFilterFieldName);
                if (criteriaField == null)
                    return $"Criteria Field Not Found for field {filter.RecordSelectionFilterFieldName} at filter No.{i+1}";

                // For example, a Number field passes with Equals but fails with any operation
                // other than Equals or NotEqual.
                var isOperationValid = IsOperationOnTypeValid(criteriaField.FieldType,
                    filter.RecordSelectionFilterMatchingOperation.Value);
                if (!isOperationValid)
                    return $"invalid operation selected for Criteria Field {filter.RecordSelectionFilterFieldName} at filter No.{i+1}";

            }

            if (filter.RecordSelectionFilter == RecordSelectionFilterEnum.CriteriaCustomField)
            {
                if (string.IsNullOrWhiteSpace(filter.RecordSelectionFilterFieldName) || !filter.RecordSelectionFilterFieldName.Contains(FormToFieldSeparator))
                    return $"Record selection custom field not selected at filter No.{i+1}";

                if (filter.RecordSelectionFilterMatchingOperation == null)
                    return $"No critera specified for field {filter.RecordSelectionFilterFieldName} at filter No.{i + 1}";
                
                // Custom filters follow the built-in path but resolve the field through the
                // helper, so the operation check uses the custom field's own FieldType.
                var fieldsCollection = customFormFieldHelper.GetCustomFormFields(selectedOrgId, workflow.Type, filter.RecordSelectionFilterFieldName);
                var customFieldFound = fieldsCollection.SingleOrDefault(i => i.Name == filter.RecordSelectionFilterFieldName);
                if (customFieldFound == null)
                    return "Unable to find Record Selection Custom Field " + filter.RecordSelectionFilterFieldName + $" at filter No.{i+1}";
                
                var isOperationValid = IsOperationOnTypeValid(customFieldFound.FieldType, filter.RecordSelectionFilterMatchingOperation.Value);
                if (!isOperationValid)
                    return $"invalid operation selected for Record Selection Custom Field {filter.RecordSelectionFilterFieldName} at filter No.{i+1}";

            }
        }

        // Email, SMS and task actions need at least one recipient, either a user or a group; a
        // workflow whose only action is tags needs none.
        if (workflow.ActionEmail || workflow.ActionSms || workflow.ActionTask)
        {
            if ((workflow.UsersSelected == null || workflow.UsersSelected.Count == 0) &&
                (workflow.UserGroupsSelected == null || workflow.UserGroupsSelected.Count == 0))
                return "At least one user or group must be selected";
        }
        
        if (!workflow.ActionEmail && !workflow.ActionSms && !workflow.ActionTask && !workflow.ActionTags)
            return "At least one Action must be selected";


        if (workflow.ActionTags)
        {
            if (!workflow.TagsSelected.Any())
                return "Invalid Action 'Attach/Detach Tags'. Must select at least one tag to attach or detach";
        }

        if (workflow.FilterByOffice)
        {
            if (workflow.OfficesSelected.Count == 0)
                return "Workflow must contain at least one office when filter-by-office is set";
            
            foreach (var officeVm in workflow.OfficesSelected)
            {
                // Single throws if an office id does not exist, instead of returning a message.
                var office = db.Offices.Single(i => i.Id == officeVm.OfficeId);
                if (office.OrganizationId != selectedOrgId)
                    return "Cannot add offices outside of the currently selected organziation";
            }
            
            var user = db.Users.Single(i => i.Id == userId);
            
            // True when the user is an admin of the selected organization; together with IsAdmin,
            // this exempts the user from the per-office access check.
            var isUserOrgAdmin = db.Users.Any(u => u.Id == userId && u.OrgAdmins.Any(i => i.OrganizationId == selectedOrgId));
            
            if (!user.IsAdmin && !isUserOrgAdmin)
            {
                var officeIds = workflow.OfficesSelected.Select(i => i.OfficeId).ToList();
                // The offices the user may access come from UserOfficePermissions, and any
                // selected office outside that set is reported.
                var accessibleOfficeIds = db.Users
                    .Include(i=>i.UserOfficePermissions)
                    .ThenInclude(y=>y.Office).Single(i => i.Id == userId)
                    .UserOfficePermissions.Select(i => i.Office.Id).ToList();
                var officesNotAccessible = db.Offices
                    .Where(i => officeIds.Contains(i.Id) && !accessibleOfficeIds.Contains(i.Id)).ToList();

                if (officesNotAccessible.Count > 0)
                {
                    // Two inaccessible offices A and B give 'User does not have access to offices:
                    // A, B'; a single office gives the singular form.
                    string noRights = "User does not have access to office" + (officesNotAccessible.Count > 1 ? "s" : string.Empty) + ": ";
                    for (int i = 0; i < officesNotAccessible.Count; i++)
                    {
                        noRights+= officesNotAccessible[i].Name;
                        if(i < officesNotAccessible.Count-1)
                            noRights += ", ";
                    }

                    return noRights;
                }
            }
        }

        // This check is unconditional, so a workflow without a task action still fails when
        // TaskTemplateId is unset.
        if (!workflow.TaskTemplateId.HasValue)
        {
            return "Invalid task template configuration";   
        }
        
        
        return string.Empty;
    }
    
    /// <summary>
    /// Bool and Date fields accept any operation, and Text, Number and Select accept only Equals
    /// and NotEqual. Every other type, such as Person or StorageLocation, has no case in the switch
    /// and returns true.
    /// </summary>
    public bool IsOperationOnTypeValid(HtmlFieldType type, MatchingOperationEnum operation)
    {
        switch (type)
        {
            case HtmlFieldType.Bool: 
            case HtmlFieldType.Date:
                break;
            
            case HtmlFieldType.Text:
            case HtmlFieldType.Number:
            case HtmlFieldType.Select:
                if (operation == MatchingOperationEnum.Equals || operation == MatchingOperationEnum.NotEqual)
                    break;
                return false;
                
        }

        return true;
    }
}
