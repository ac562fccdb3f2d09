/*
 * Join row linking one workflow to one user through the WorkflowId and UserId foreign keys, with a
 * database-generated Id.
 */
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class WorkflowUser
    {
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedAttribute (System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long WorkflowId { get; set; }
        /// <summary>
        /// Not serialized, so a serialized row shows only the user side of the link.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.ForeignKey("WorkflowId")]
        [JsonIgnore]
        public Workflow Workflow { get; set; }

        public long UserId { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.ForeignKey("UserId")]
        public User User { get; set; }
    }
}
