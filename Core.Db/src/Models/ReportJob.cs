/*
 * Records one run of a Report for an organisation, office and user. It holds which cases, items,
 * people, media and locations to include, how to order the rows, which time zone to use, and the
 * job's status, completion and output PDF name. Only ReportId has a navigation property; the other
 * ids are plain columns.
 */
using Core.Db.Helpers;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class ReportJob
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long OrganizationId { get; set; }

        /// <summary>
        /// Nullable, so a job may have no language template.
        /// </summary>
        public long? LanguageTemplateId { get; set; }

        public long OfficeId { get; set; }
        
        public long UserId { get; set; }

        public long ReportId { get; set; }

        [ForeignKey(nameof(ReportId))]
        public Report Report { get; set; }

        public string CaseIds { get; set; }
        public string ItemIds { get; set; }

        /// <summary>
        /// String of Comma seperated Person Ids
        /// </summary>
        public string PeopleIds { get; set; }

        /// <summary>
        /// String of Comma seperated Media Ids
        /// </summary>
        public string MediaIds { get; set; }

        /// <summary>
        /// String of Comma seperated Location Ids
        /// </summary>
        public string LocationIds { get; set; }

        public string Status { get; set; }

        public bool Complete { get; set; }

        public string PdfFilename { get; set; }

        /// <summary>
        /// Nullable, so it can stay empty while Complete is false.
        /// </summary>
        public DateTime? CompleteDateTime { get; set; }

        /// <summary>
        /// Both a numeric offset and an IANA zone name are stored.
        /// </summary>
        public long TimeZoneOffset { get; set; }

        public string IANAZone { get; set; }

       
        public string OrderByCol { get; set; }
       
        public bool OrderByAsc { get; set; }

       
        public string ThenOrderByCol { get; set; }

       
        /// <summary>
        /// Nullable unlike OrderByAsc, so a secondary sort direction can be absent.
        /// </summary>
        public bool? ThenOrderByAsc { get; set; }

       
        public int BasedOnEntity { get; set; }

       
        public bool CasePeopleReport { get; set; }
    }
}
