/*
 * Link row that ties a workflow to one selected office. Both navigations are JsonIgnore, so a
 * serialized row carries only its id and the two keys.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class WorkflowOffice
{
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long Id { get; set; }

    public long WorkflowId { get; set; }

    [ForeignKey("WorkflowId")]
    [JsonIgnore]
    public Workflow? Workflow { get; set; }

    public long OfficeId { get; set; }

    [ForeignKey("OfficeId")]
    [JsonIgnore]
    public Office? Office { get; set; }
}
