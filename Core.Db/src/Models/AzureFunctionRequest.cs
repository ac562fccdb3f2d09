/*
 * Record of one Azure Function run for an organization: start time and optional end time, status,
 * a summary text, and paths to an input file, a report and a translation file.
 */
using System;

namespace Core.Db.Models
{
    public class AzureFunctionRequest
    {
        public long Id { get; set; }

        public long OrganizationId { get; set; }

        public DateTimeOffset ExecutionStartDate { get; set; }

        public DateTimeOffset? ExecutionEndDate { get; set; }

        /// <summary>
        /// Computed from Status.ToString() on every read and has no setter, so it cannot be
        /// assigned directly.
        /// </summary>
        public string StatusName => Status.ToString();

        public string FunctionName { get; set; }

        public AzureFunctionExecutionStatus Status { get; set; }

        public string ExecutionSummary { get; set; }

        public string FilePath { get; set; }

        public string ReportPath { get; set; }

        public string TranslationFilePath { get; set; }

        public Organization Organization { get; set; }
    }
}
