/*
 * Join row linking one workflow to one tag model and carrying a WorkflowTagAction value; the
 * database generates Id.
 */
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class WorkflowTag
    {
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedAttribute (System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public WorkflowTagAction WorkflowTagAction { get; set; }

        public long WorkflowId { get; set; }
        /// <summary>
        /// The workflow reference is skipped by System.Text.Json, so serializing a tag link does
        /// not cycle back into its workflow.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.ForeignKey("WorkflowId")]
        [JsonIgnore]
        public Workflow Workflow { get; set; }

        public long TagModelId { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.ForeignKey("TagModelId")]
        public TagModel TagModel { get; set; }
    }
}
