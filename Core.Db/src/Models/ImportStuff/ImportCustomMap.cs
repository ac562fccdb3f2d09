/*
 * Import mapping row that ties a field name to a destination column and a mapping string under one
 * FlatImport.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models.ImportStuff
{
    public class ImportCustomMap
    {
        /// <summary>
        /// The parameterless constructor leaves all three strings null and FlatImport unset.
        /// </summary>
        public ImportCustomMap()
        {

        }

        public ImportCustomMap(long flatImportId, string field, string destinationColumn, string mapping)
        {
            FlatImportId = flatImportId;
            Field = field;
            DestinationColumn = destinationColumn;
            Mapping = mapping;
        }

        [Key]
        public long Id { get; set; }

        public string? Field { get; set; }

        public string? DestinationColumn { get; set; }

        public string? Mapping { get; set; }

        public long FlatImportId { get; set; }

        /// <summary>
        /// null! only silences nullability warnings; the navigation stays null until it is loaded
        /// or assigned.
        /// </summary>
        [ForeignKey(nameof(FlatImportId))]
        public FlatImport FlatImport { get; set; } = null!;
    }
}
