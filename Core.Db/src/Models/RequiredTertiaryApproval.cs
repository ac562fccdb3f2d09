using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Toolbelt.ComponentModel.DataAnnotations.Schema.V5;

namespace Core.Db.Models
{
    /// <summary>
    /// Model for Required Tertiary Approval. If at least one <see cref="DispositionApprovalUser"/> or <see cref="DispositionApprovalUserGroup"/> creates
    /// <see cref="RequiredTertiaryApproval"/> for <see cref="Category"/>, Tertiary point of approval for Disposition will be enabled.
    /// </summary>
    public class RequiredTertiaryApproval
    {
        /// <summary>
        /// Exists per category and organization. Both foreign keys are indexed.
        /// </summary>
        public long Id { get; set; }

        public long CategoryId { get; set; }

        public long OrganizationId { get; set; }

        [ForeignKey(nameof(CategoryId))]
        [IndexColumn("IX_RequiredTertiaryApprovals_CategoryId")]
        public Category Category { get; set; }

        [ForeignKey(nameof(OrganizationId))]
        [IndexColumn("IX_RequiredTertiaryApprovals_OrganizationId")]
        public Organization Organization { get; set; }

        /// <summary>
        /// The approvers whose presence turns on tertiary approval for the category.
        /// </summary>
        public ICollection<DispositionApprovalUser> DispositionApprovalUsers { get; set; }

        public ICollection<DispositionApprovalUserGroup> DispositionApprovalUserGroups { get; set; }
    }
}
