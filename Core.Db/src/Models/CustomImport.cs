/*
 * Entity tracking one custom import run: the source file, the organization and user behind it, and
 * its import type. It also holds row counters, result messages and a completion date that stays
 * null until set.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class CustomImport
    {
        /// <summary>
        /// The parameterless constructor still stamps ImportDate with the current UTC time; loaded
        /// rows then overwrite it with the stored value.
        /// </summary>
        public CustomImport()
        {
            ImportDate = DateTimeOffset.UtcNow;
        }
        public CustomImport(string fileName, long organizationId, long userId, CustomImportType customImportType)
        {
            ImportDate = DateTimeOffset.UtcNow;
            // Name starts as a copy of the file name, so the two match until one is changed.
            FileName = fileName; Name = fileName;
            OrganizationId = organizationId; UserId = userId;
            CustomImportType = customImportType;
            // The chained assignment sets all three counters to zero in one statement.
            TotalProcessedRows = SuccessfulRows = FailedRows = 0;
        }

        [Key]
        public long Id { get; set; }
        public DateTimeOffset ImportDate { get; set; }
        public string FileName { get; set; }
        public string Name { get; set; }
        public long OrganizationId { get; set; }
        public long UserId { get; set; }
        public CustomImportType CustomImportType { get; set; }
        public long TotalProcessedRows { get; set; }
        public long SuccessfulRows { get; set; }
        public long FailedRows { get; set; }
        public string ResultMessage { get; set; }
        public string DetailedResultMessage { get; set; }
        public DateTimeOffset? ImportCompletionDate { get; set; }

        [ForeignKey("OrganizationId")]
        public Organization? Organization { get; set; }

        [ForeignKey("UserId")]
        public User? User { get; set; }
    }
}
