/*
 * Describes a case as a flat document for Elasticsearch: case fields with names stored beside
 * their ids, id lists for related items, media and notes, and count fields. The only logic is in
 * defaults: the List properties start empty, and ReviewDateNotes never reads back null. FormData
 * and Tags carry NEST mapping attributes.
 */
using Core.Db.Mongo;
using Nest;
using System;
using System.Collections.Generic;

namespace Core.Db.ElasticSearch;

public class CaseViewModelES
{
    /// <summary>
    /// Backing field for ReviewDateNotes; it may hold null, which the getter hides.
    /// </summary>
    private string reviewDateNotes;

    public long Id { get; set; }
    public string CaseNumber { get; set; }
    public string CaseNumberLC { get; set; }
    public long CaseOfficerId { get; set; }
    public string CaseOfficer { get; set; }
    public string CaseOfficerLC { get; set; }
    /// <summary>
    /// These six officer and group collections have no initializer, so they stay null until
    /// assigned, unlike the List properties below.
    /// </summary>
    public ICollection<long> CaseOfficerIds { get; set; }
    public ICollection<string> CaseOfficers { get; set; }
    public ICollection<string> CaseOfficersLC { get; set; }
    public ICollection<long> CaseOfficerGroupIds { get; set; }
    public ICollection<string> CaseOfficerGroups { get; set; }
    public ICollection<string> CaseOfficerGroupsLC { get; set; }
    public long OffenseTypeId { get; set; }
    public string OffenseType { get; set; }
    public string OffenseTypeLC { get; set; }
    public string OffenseDescription { get; set; }
    public string OffenseLocation { get; set; }
    public string OffenseLocationLC { get; set; }
    public DateTime OffenseDate { get; set; }
    public DateTime? FollowUpDate { get; set; }
    public List<long> Items { get; set; } = new List<long>();
    public List<long> Media { get; set; } = new List<long>();
    /// <summary>
    /// [Nested] makes NEST map each element as a nested object, so a query can require fields to
    /// match within the same element instead of across all elements flattened together.
    /// </summary>
    [Nested]
    public List<FormDataES> FormData { get; set; } = new List<FormDataES>();
    public List<long> Notes { get; set; } = new List<long>();
    [Nested]
    public List<TagViewModel> Tags { get; set; } = new List<TagViewModel>();
    public bool Active { get; set; }
    public long OfficeId { get; set; }
    public string OfficeName { get; set; }
    public string OfficeNameLC { get; set; }
    public long CreatorId { get; set; }
    public string Creator { get; set; }
    public string CreatorLC { get; set; }
    public DateTime CreatedDate { get; set; }
    public long OrganizationId { get; set; }
    public string OrganizationName { get; set; }
    public string NextItemId { get; set; }
    public int MediaAmount { get; set; }
    public long RootMediaFolderId { get; set; }
    public int FormDataAmount { get; set; }
    public int NotesAmount { get; set; }
    public int ItemsNotesAmount { get; set; }
    public int TagsAmount { get; set; }
    public DateTime? ClosedDate { get; set; }
    public DateTime? ReviewDate { get; set; }
    /// <summary>
    /// Reads String.Empty when nothing or null was set; assigning null is still accepted.
    /// </summary>
    public string ReviewDateNotes { get => reviewDateNotes ?? String.Empty; set => reviewDateNotes = value; }
    public bool IsRestricted { get; set; }
}
