/*
 * Join row that links one item to one case within an organization.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Core.Db.Helpers;

namespace Core.Db.Models
{
    public class CaseItem : IEntity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// The index positions build IX_CaseItemOrgUnique as a composite unique key in the order
        /// OrganizationId, CaseId, ItemId, so an item can be linked to a case only once per
        /// organization. CaseId and OrganizationId also get single-column indexes.
        /// </summary>
        [Toolbelt.ComponentModel.DataAnnotations.Schema.Index]
        [Toolbelt.ComponentModel.DataAnnotations.Schema.Index("IX_CaseItemOrgUnique", 2, IsUnique = true)]
        public long CaseId { get; set; }

        [Toolbelt.ComponentModel.DataAnnotations.Schema.Index("IX_CaseItemOrgUnique", 3, IsUnique = true)]
        public long ItemId { get; set; }

        [Toolbelt.ComponentModel.DataAnnotations.Schema.Index]
        [Toolbelt.ComponentModel.DataAnnotations.Schema.Index("IX_CaseItemOrgUnique", 1, IsUnique = true)]
        public long OrganizationId { get; set; }

        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }
    }
}
