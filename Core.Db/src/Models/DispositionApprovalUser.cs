/*
 * Join entity linking one user to one RequiredTertiaryApproval through two required foreign keys.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class DispositionApprovalUser
    {
        public long TertiaryApprovalId { get; set; }
        [ForeignKey("TertiaryApprovalId")]
        public RequiredTertiaryApproval TertiaryApproval { get; set; }
        public long UserId { get; set; }
        [ForeignKey("UserId")]
        public User User { get; set; }
    }
}
