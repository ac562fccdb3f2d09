/*
 * Entity storing one cell of a flat import as a string, addressed by column and row and tied to
 * its FlatImport through FlatImportId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models.ImportStuff
{
    public  class FlatImportCell
    {
        [Key]
        public long Id { get; set; }
        
        public long Column { get; set; }
        public long Row { get; set; }
        public string Value { get; set; }
        
        public long FlatImportId { get; set; }

        [ForeignKey("FlatImportId")]
        public FlatImport FlatImport { get; set; }
    }
}
