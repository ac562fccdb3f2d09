/*
 * Entity describing one flat-file import for an organization: its file and display names, import
 * date, entity type, total record count and flags, with links to its queue entry and its custom
 * column maps.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models.ImportStuff
{
    public  class FlatImport
    {
        [Key]
        public long Id { get; set; }

        public DateTimeOffset ImportDate { get; set; }
        public string FileName { get; set; }
        public string Name { get; set; }
        public EntityType ImportType { get; set; }
        /// <summary>
        /// No ForeignKey attribute or id property is declared for ImportQueue, so the relationship
        /// is mapped by convention.
        /// </summary>
        public ImportQueue ImportQueue { get; set; }
        public long OrganizationId { get; set; }
        public long TotalRecords { get; set; }
        public bool PrecheckOnly { get; set; }
        public bool IsUpdate { get; set; } = false;
        
        public string ClientSourceColumn { get; set; }
        public string TrackerTargetColumn { get; set; }
        
        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }

        public ICollection<ImportCustomMap> ImportCustomMaps { get; set; }
    }
}
