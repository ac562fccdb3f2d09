/*
 * Shapes one note as an Elasticsearch document, carrying the owning entity, author, category and
 * office as ids beside name strings with paired LC fields. NoteEsUpdateHelper.UpdateEntityId finds
 * notes by EntityId together with NoteType, so both must be set for a note to be moved.
 */
using System;
using Core.Db.Models;

namespace Core.Db.ElasticSearch
{
    public class NoteViewModelES
    {
        /// <summary>
        /// A string id, separate from the long OriginalNoteId.
        /// </summary>
        public string Id { get; set; }
        public long OriginalNoteId { get; set; }
        public long EntityId { get; set; }
        public string EntityName { get; set; }
        public string EntityNameLC { get; set; }
        public string Text { get; set; }
        public string TextLC { get; set; }
        public long UserId { get; set; }
        public string UserFirstName { get; set; }
        public string UserFirstNameLC { get; set; }
        public string UserLastName { get; set; }
        public string UserLastNameLC { get; set; }
        public long? NoteCategoryId { get; set; }
        public string NoteCategoryName { get; set; }
        public string NoteCategoryNameLC { get; set; }
        public long OfficeId { get; set; }
        public string OfficeName { get; set; }
        public string OfficeNameLC { get; set; }
        public DateTimeOffset Date { get; set; }
        /// <summary>
        /// Starts true, so a new document counts as active unless set otherwise.
        /// </summary>
        public bool Active { get; set; } = true;

        public NoteTypeEnum NoteType { get; set; }
        public string NoteTypeName { get; set; }
        public string NoteTypeNameLC { get; set; }
        public long OrganizationId { get; set; }
        public long EntityOrganizationId { get; set; }
    }
}
