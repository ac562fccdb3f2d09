using System.ComponentModel.DataAnnotations;

namespace Core.Db.Models
{
    /// <summary>
    /// Lineage and Level are nullable, so a row may exist before its place in the hierarchy is
    /// worked out.
    /// </summary>
    public class Hierarchy
    {
        public long Id { get; set; }

        [StringLength(4000)] public string Lineage { get; set; }

        public short? Level { get; set; }


        //The lineage of the top-most location.
        [StringLength(4000)] public string RootLineage { get; set; }

        //The Id of the top-most location.
        public long? RootId { get; set; }


        //The lineage of the immediate parent location.
        [StringLength(4000)] public string ParentLineage { get; set; }

        //The Id of the immediate parent location.
        public long? ParentId { get; set; }
        
    }
}
