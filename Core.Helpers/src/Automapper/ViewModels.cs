/*
 * Declares three data-only classes with public properties and no logic, so any caching or mapping
 * happens elsewhere; every list and string property starts as null until assigned.
 */
using AutoMapper;
using System.Collections.Generic;

namespace Core.Helpers.Automapper
{
    public class CaseCacheViewModel
    {
        public List<long> CaseOfficerIds { get; set; }

        public List<string> CaseOfficers { get; set; }

        public List<long> CaseOfficerGroupIds { get; set; }

        public List<string> CaseOfficerGroups { get; set; }

        /// <summary>
        /// These single-valued officer fields sit beside the list forms above, and nothing here
        /// keeps the two consistent.
        /// </summary>
        public long CaseOfficerId { get; set; }

        public string CaseOfficer { get; set; }

        public string CaseNumber { get; set; }

        public long CaseOffenseTypeId { get; set; }

        public string CaseOffenseType { get; set; }


    }
    public class OrganizationCache
    {
        public long Id { get; set; }
        public bool UseCaseLevelPermissions { get; set; }
    }

    public class ItemSequentialInfoCache
    {
        public long Id { get; set; }
        public string SequentialCaseId { get; set; }
        public long SequentialOrgId { get; set; }
    }

}
