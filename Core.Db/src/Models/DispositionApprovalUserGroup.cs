/*
 * Join entity linking one user group to one RequiredTertiaryApproval; it is the group-side
 * counterpart of DispositionApprovalUser.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class DispositionApprovalUserGroup
    {
        public long TertiaryApprovalId { get; set; }
        [ForeignKey("TertiaryApprovalId")]
        public RequiredTertiaryApproval TertiaryApproval { get; set; }
        public long UserGroupId { get; set; }
        [ForeignKey("UserGroupId")]
        public UserGroup UserGroup { get; set; }
    }
}
