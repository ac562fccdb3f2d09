/*
 * Row that links a form to an organization by two foreign keys. Id has no attributes, so the EF
 * key convention treats it as the key because of its name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class UserForm
{
    public long Id { get; set; }

    public long FormId { get; set; }

    public long OrganizationId { get; set; }

    [ForeignKey("FormId")]
    public Form? Form { get; set; }

    [ForeignKey("OrganizationId")]
    public Organization? Organization { get; set; }
}
