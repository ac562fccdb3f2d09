/*
 * Translates a WorkflowTypeEnum into the ModelType and PermissionsEntityType of the same kind:
 * Cases to Cases and Case, Items to Items and Item. Both switches handle only those two values.
 * Any other value, including an undefined integer cast to the enum, throws ArgumentException.
 */
using System;
using Core.Db.Models;

namespace Core.Db.Helpers;

public static class WorkflowExtensions
{
    public static ModelType ToModelType(this WorkflowTypeEnum workflowType)
    {
        switch (workflowType)
        {
            case WorkflowTypeEnum.Cases:
                return ModelType.Cases;
            case WorkflowTypeEnum.Items:
                return ModelType.Items;
            default:
                throw new ArgumentException("Invalid workflow type");
        }
    }

    public static PermissionsEntityType ToPermissionEntityType(this WorkflowTypeEnum workflowType)
    {
        switch (workflowType)
        {
            case WorkflowTypeEnum.Cases:
                return PermissionsEntityType.Case;
            case WorkflowTypeEnum.Items:
                return PermissionsEntityType.Item;
            default:
                throw new ArgumentException("Invalid workflow type");
        }
    }
}
