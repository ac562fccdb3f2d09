/*
 * Join row linking one workflow to one user group through foreign keys, with a database-generated
 * Id.
 */
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class WorkflowUserGroup
    {
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedAttribute (System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long WorkflowId { get; set; }
        /// <summary>
        /// Left out of System.Text.Json output, which keeps serialization from cycling back into
        /// the workflow.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.ForeignKey("WorkflowId")]
        [JsonIgnore]
        public Workflow Workflow { get; set; }

        public long UserGroupId { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.ForeignKey("UserGroupId")]
        public UserGroup UserGroup { get; set; }
    }
}
