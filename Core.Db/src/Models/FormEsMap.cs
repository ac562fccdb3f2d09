/*
 * Maps a form's field name under FieldNameMongo to its name under FieldNameES, each capped at 255
 * characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class FormEsMap
{
    [Key]
    public long Id { get; set; }

    public long FormId { get; set; }

    [ForeignKey("FormId")]
    public Form Form { get; set; }

    [MaxLength(255)]
    public string FieldNameMongo { get; set; }

    [MaxLength(255)]
    public string FieldNameES { get; set; }
}
