/*
 * Shapes one person as an Elasticsearch document. Each name field (business name, full name,
 * first, middle, last and alias) comes as three strings, the plain value plus LC and SoundexV2
 * companions, and the driver licence has an LC companion; none are derived here, so the mapping
 * code must fill every companion for searches on it to find the person. Related form data, notes
 * and media appear as lists with separate Amount counts.
 */
using System;
using System.Collections.Generic;
using Core.Db.Mongo;
using Nest;

namespace Core.Db.ElasticSearch
{
    public class PersonViewModelES
    {
        public long Id { get; set; }
        public Guid Guid { get; set; }
        public long OrganizationId { get; set; }
        public long? UserId { get; set; }
        public DateTime CreateDateTime { get; set; }
        public DateTime? UpdatedDateTime { get; set; }
        /// <summary>
        /// Nullable and separate from Active, so a document can carry a deletion flag, an active
        /// flag, both or neither.
        /// </summary>
        public bool? IsDeleted { get; set; }
        public string BusinessName { get; set; }
        public string BusinessNameLC { get; set; }
        public string BusinessNameSoundexV2 { get; set; }
        public string Name { get; set; }
        public string NameLC { get; set; }
        public string NameSoundexV2 { get; set; }
        public string FirstName { get; set; }
        public string FirstNameLC { get; set; }
        public string FirstNameSoundexV2 { get; set; }
        public string MiddleName { get; set; }
        public string MiddleNameLC { get; set; }
        public string MiddleNameSoundexV2 { get; set; }
        public string LastName { get; set; }
        public string LastNameLC { get; set; }
        public string LastNameSoundexV2 { get; set; }
        public string Alias { get; set; }
        public string AliasLC { get; set; }
        public string AliasSoundexV2 { get; set; }
        public string DriverLicence { get; set; }
        public string DriverLicenceLC { get; set; }
        public string MobilePhone { get; set; }
        public string OtherPhone { get; set; }
        public string Email { get; set; }
        public DateTime? Dob { get; set; }
        public long RaceId { get; set; }
        public string Race { get; set; }
        public long GenderId { get; set; }
        public string Gender { get; set; }
        public bool? Deceased { get; set; }
        public bool? Juvenile { get; set; }
        public bool Active { get; set; }
        public long? PersonTypeId { get; set; }
        /// <summary>
        /// Mapped by NEST as an Elasticsearch nested field, so a nested query can match conditions
        /// within one form-data entry.
        /// </summary>
        [Nested]
        public List<FormDataES> FormData { get; set; } = new List<FormDataES>();
        public List<long> Notes { get; set; } = new List<long>();
        public List<long> Media { get; set; } = new List<long>();
        public int FormDataAmount { get; set; }
        public int NotesAmount { get; set; }
        public int MediaAmount { get; set; }
        public long RootMediaFolderId { get; set; }
        /// <summary>
        /// Starts empty, like Notes and Media, so these lists are never null on a new instance.
        /// </summary>
        public List<long> ExternalOrganizationIds { get; set; } = new List<long>();
        public string CourtOrderNumber { get; set; }
        public DateTime? CourtOrderDate { get; set; }
        public string Judge { get; set; }
    }
}
