/*
 * One field of a form with its type, name, display text, value and options; the reference back to
 * the form is left out of JSON.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using Core.Db.Models.Enums;
using Toolbelt.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class FormItem
{
    [Key]
    public long Id { get; set; }

    /// <summary>
    /// Forms a composite unique index with Name, so a name may repeat across forms but never within
    /// one form.
    /// </summary>
    [Index("IX_FormItemNameUnique", 1, IsUnique = true)]
    public long FormId { get; set; }

    [ForeignKey("FormId")]
    [JsonIgnore]
    public Form Form { get; set; }

    public FormFieldType Type { get; set; }

    [MaxLength(255)]
    [Index("IX_FormItemNameUnique", 2, IsUnique = true)]
    public string Name { get; set; }

    public string DisplayName { get; set; }
    public string Value { get; set; }
    public ICollection<FormOption> FormOptions { get; set; }
}
