/*
 * Records an email address tied to a MediumCoC entry and a MediaEmailCollection, with a Guid and a
 * timestamp.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Core.Db.Models;

public class MediaEmail
{
    /// <summary>
    /// Identity column: Id is set by the database on insert.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long Id { get; set; }

    public long MediumCoCId { get; set; }

    [ForeignKey("MediumCoCId")]
    public MediumCoC MediumCoC { get; set; }

    public long MediaEmailCollectionId { get; set; }

    [ForeignKey("MediaEmailCollectionId")]
    public MediaEmailCollection MediaEmailCollection { get; set; }

    public string Email { get; set; }

    public Guid Guid { get; set; }

    public DateTime Timestamp { get; set; }
}
