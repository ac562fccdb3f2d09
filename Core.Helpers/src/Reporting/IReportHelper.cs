using System.Collections.Generic;
using Core.Db.Models;

namespace Core.Helpers.Reporting
{
    /// <summary>
    /// Copies report templates into an organization.
    /// </summary>
    public interface IReportHelper
    {
        /// <summary>
        /// create a report based off of the passed in report template,
        /// setting the fields to be the same as the template.
        /// </summary>
        /// <param name="reportsToCreateTemplatesFrom"> the reports to create new report templates from </param>
        /// <param name="orgId"> the organization id to create the report under </param>
        void CreateTemplateReports(IEnumerable<Report> reportsToCreateTemplatesFrom, long orgId);

        /// <summary>
        /// True when the organization already has template reports; callers can check this before
        /// CreateTemplateReports to avoid making duplicates.
        /// </summary>
        bool GetTemplatesExistInOrg(long orgId);
    }
}
