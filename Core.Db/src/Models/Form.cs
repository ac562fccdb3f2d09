/*
 * Describes a form owned by an organization and tied to a model type, holding its schema text,
 * lock and sharing flags, field items and field-name mappings; join collections are kept out of
 * JSON.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Core.Db.Models.Enums;
using Toolbelt.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class Form
{
    [Key]
    public long Id { get; set; }

    /// <summary>
    /// The unique index spans the whole table, so two organizations cannot both use the same form
    /// name; names are capped at 240 characters.
    /// </summary>
    [Index(IsUnique = true)]
    [MaxLength(240)]
    public string Name { get; set; }

    public string Schema { get; set; }
    public long OrganizationId { get; set; }

    [ForeignKey("OrganizationId")]
    public Organization Organization { get; set; }

    public long ModelTypeId { get; set; }

    [ForeignKey("ModelTypeId")]
    public ModelTypeModel ModelType { get; set; }

    public bool Locked { get; set; }
    public bool IsSharedForm { get; set; }

    [JsonIgnore]
    public ICollection<CategoryForm> CategoryForms { get; set; }

    [JsonIgnore]
    public ICollection<OffenseTypeForm> OffenseTypeForms { get; set; }

    public ICollection<FormEsMap> FormEsMaps { get; set; }

    public ICollection<FormItem> FormItems { get; set; }
}
