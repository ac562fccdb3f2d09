/*
 * Entity for the MediaFoldersTree table that pairs an ancestor id with a descendant id at a given
 * Level, with an index on Level.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Toolbelt.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    [Table("MediaFoldersTree")]
    public class MediaFoldersTree
    {
        public long AncestorId { get; set; }
        public long DescedantId { get; set; }
        [Index]
        public long Level { get; set; }
    }
}
