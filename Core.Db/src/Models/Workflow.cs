/*
 * Workflow entity that stores when it runs, which records and offices it filters on, and which
 * email, SMS, tag or task actions it takes. NotMapped properties derive display text from the
 * stored fields. For the Transaction type, ExecutionEditedFieldName holds the transaction list.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class Workflow
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long Id { get; set; }

    [Required]
    public string Name { get; set; }

    public WorkflowTypeEnum Type { get; set; }

    [NotMapped]
    public string TypeString => Type.ToString();

    public ExecutionTypeEnum ExecutionType { get; set; }

    /// <summary>
    /// FieldEdited and CustomFieldEdited append the field name. Transaction joins the parsed
    /// transaction enum names with ", ". Any other type prints its enum name.
    /// </summary>
    [NotMapped]
    public string ExecuteWhenString =>
        ExecutionType == ExecutionTypeEnum.FieldEdited ? "Field Edited: " + ExecutionEditedFieldName :
        ExecutionType == ExecutionTypeEnum.CustomFieldEdited ? "Custom Field Edited: " + ExecutionEditedFieldName :
        ExecutionType == ExecutionTypeEnum.Transaction ? "Item Transaction: " + string.Join(", ", ExecutionTransactions) :
        ExecutionType.ToString();

    public string? ExecutionEditedFieldName { get; set; }

    /// <summary>
    /// Reads ExecutionEditedFieldName as a bracketed list of ints. For example, "[1,2]" trims to
    /// "1,2", splits into "1" and "2", and each value is cast to WorkflowItemTransaction.
    /// Non-Transaction types return an empty list.
    /// </summary>
    [NotMapped]
    public List<WorkflowItemTransaction> ExecutionTransactions =>
        ExecutionType != ExecutionTypeEnum.Transaction
            ? new()
            : ExecutionEditedFieldName.Trim('[', ']')
                .Split(',')
                .Select(x => (WorkflowItemTransaction)int.Parse(x)).ToList();

    public bool ActionEmail { get; set; }
    public bool ActionSms { get; set; }
    public bool ActionTags { get; set; }
    public bool ActionTask { get; set; }
    public long OrganizationId { get; set; }

    [ForeignKey("OrganizationId")]
    [JsonIgnore]
    public Organization? Organization { get; set; }

    public long? UserId { get; set; }

    [ForeignKey("UserId")]
    [JsonIgnore]
    public User? User { get; set; }

    public bool FilterByOffice { get; set; }

    public List<WorkflowFilter> WorkflowFilters { get; set; } = new();

    public List<WorkflowOffice> OfficesSelected { get; set; } = new();

    /// <summary>
    /// Not mapped, so values put here are never saved to the database.
    /// </summary>
    [NotMapped]
    public List<string> RecordSelectionString { get; set; } = new();

    public List<WorkflowUser> UsersSelected { get; set; } = new();

    public List<WorkflowUserGroup> UserGroupsSelected { get; set; } = new();

    public List<WorkflowTag> TagsSelected { get; set; } = new();

    [NotMapped]
    public List<string> ActionStrings { get; set; } = new();

    public long? TaskTemplateId { get; set; }

    [ForeignKey("TaskTemplateId")]
    public TaskTemplate? TaskTemplate { get; set; }
}
