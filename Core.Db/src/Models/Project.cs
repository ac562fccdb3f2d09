/*
 * Describes a project with a status, a type, an owning organisation and a creation time. Its
 * many-to-many links to consultant owners and agency users go through the ProjectConsultantOwner
 * and ProjectAgencyUser join rows.
 */
using Core.Db.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class Project 
    {
        /// <summary>
        /// Assigned by the database on insert.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long ProjectStatusId { get; set; }
        
        [ForeignKey(nameof(ProjectStatusId))]
        public ProjectStatus ProjectStatus { get; set; }

        public long ProjectTypeId { get; set; }

        [ForeignKey(nameof(ProjectTypeId))]
        public ProjectType ProjectType { get; set; }

        public long OrganizationId { get; set; }
        
        /// <summary>
        /// The navigation is named AgencyOwner, but it follows OrganizationId.
        /// </summary>
        [ForeignKey(nameof(OrganizationId))]
        public Organization AgencyOwner { get; set; }

        public ICollection<ProjectConsultantOwner> ConsultantOwners { get; set; }

        public ICollection<ProjectAgencyUser> AgencyUsers { get; set; }

        /// <summary>
        /// DateTimeOffset keeps the offset along with the creation time.
        /// </summary>
        public DateTimeOffset CreateDate { get; set; }
    }
}
