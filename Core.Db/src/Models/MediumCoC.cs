/*
 * Logs one activity on a medium: the user, the date, the activity and upload types, and the
 * entity, optional category and optional folder it belongs to, with related MediaEmail rows.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Core.Db.Helpers;

namespace Core.Db.Models;

public class MediumCoC : IEntity
{
    public long Id { get; set; }

    public long MediumId { get; set; }

    [ForeignKey("MediumId")]
    public Medium Medium { get; set; }

    public MediaUploadType MediaType { get; set; }

    /// <summary>
    /// Virtual, so a derived class can override the entity id while keeping the EntityRef marking.
    /// </summary>
    [EntityRef]
    public virtual long EntityId { get; set; }

    public long UserId { get; set; }

    [ForeignKey("UserId")]
    public User User { get; set; }

    public DateTimeOffset ActivityDate { get; set; }

    public ActivityType ActivityType { get; set; }

    public string Description { get; set; }

    public long? MediaCategoryId { get; set; }

    [ForeignKey("MediaCategoryId")]
    public MediaCategory MediaCategory { get; set; }

    /// <summary>
    /// ActivityTypeName and UserName are not mapped to columns, so they stay null after loading
    /// unless code sets them.
    /// </summary>
    [NotMapped]
    public string ActivityTypeName { get; set; }

    [NotMapped]
    public string UserName { get; set; }

    public long? MediaFolderId { get; set; }

    [ForeignKey("MediaFolderId")]
    public MediaFolder MediaFolder { get; set; }

    public ICollection<MediaEmail> MediaEmails { get; set; }
}
