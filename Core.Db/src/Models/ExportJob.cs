/*
 * Entity tracking one export job: who started it, for which organization, optional office and
 * language template, and the model and file type. It also holds the query text, record counters,
 * complete and cancelled flags, status text, output file name, subset settings, time zone data and
 * saved search version.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class ExportJob
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long UserId { get; set; }

        [ForeignKey("UserId")]
        public User User { get; set; } 

        public long OrganizationId { get; set; }

        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }

        public long? OfficeId { get; set; }

        [ForeignKey("OfficeId")]
        public Office Office { get; set; } 

        public long? LanguageTemplateId { get; set; }

        [ForeignKey("LanguageTemplateId")]
        public LanguageTemplate LanguageTemplate { get; set; }

        public ExportModelTypeEnum ModelType { get; set; }

        public ExportFileType FileType { get; set; }

        public string Query { get; set; }

        public DateTimeOffset StartDate { get; set; }

        public DateTimeOffset? CompleteDateTime { get; set; }

        /// <summary>
        /// Total and exported record counts are kept as separate counters.
        /// </summary>
        public long TotalRecords { get; set; }

        public long ExportedRecords { get; set; }

        public bool Complete { get; set; }
        
        public bool Cancelled { get; set; }

        public string? Status { get; set; }

        public string S3Filename { get; set; }

        /// <summary>
        /// Both subset settings are plain ints, with no enum or range check in this class.
        /// </summary>
        public int SubsetTypeSelection { get; set; }

        public int QuantityOrPercentageOfItems { get; set; }

        /// <summary>
        /// Time zone data is held twice, as a nullable numeric offset and a nullable IANA zone
        /// name, and either may be null.
        /// </summary>
        public long? TimeZoneOffset { get; set; }

        public string? IANAZone { get; set; }

        [Obsolete("It's better to use FileType instead")]
        public bool IsExcelFriendly { get; set; }

        public bool FullDataExport { get; set; }

        public SavedSearchVersionEnum Version { get; set; }
    }
}
