/*
 * Links one saved search, the Parent, to another, the Child, through two foreign keys into
 * SavedSearch.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class SavedSearchesDependency
    {
        public long ParentId { get; set; }

        [ForeignKey(nameof(ParentId))]
        public SavedSearch Parent { get; set; }

        public long ChildId { get; set; }

        [ForeignKey(nameof(ChildId))]
        public SavedSearch Child { get; set; }
    }
}
