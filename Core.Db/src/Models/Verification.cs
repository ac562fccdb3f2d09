/*
 * Records a verification request: the field, its status, who asked and when, and an optional
 * response time, all scoped to one organization.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class Verification
{
    /// <summary>
    /// This is a Guid key, unlike the long identity keys of the other models. It has no attribute
    /// and is found by the Id naming convention.
    /// </summary>
    public Guid Id { get; set; }

    [Required]
    public long VerificationFieldId { get; set; }

    [ForeignKey("VerificationFieldId")]
    public VerificationField? VerificationField { get; set; }

    [Required]
    public long VerificationStatusId { get; set; }

    [ForeignKey("VerificationStatusId")]
    public VerificationStatus? VerificationStatus { get; set; }

    /// <summary>
    /// EntityId and ParentEntityId have no foreign key or navigation, so no database constraint
    /// ties them to a table.
    /// </summary>
    [Required]
    public long EntityId { get; set; }

    [Required]
    public long ParentEntityId { get; set; }

    [Required]
    public long RequestedById { get; set; }
    
    [ForeignKey("RequestedById")]
    public User? RequestedBy { get; set; }

    [Required]
    public DateTimeOffset RequestedDate { get; set; }

    /// <summary>
    /// Nullable, unlike RequestedDate, so a request can be stored before any response exists.
    /// </summary>
    public DateTimeOffset? ResponseDate { get; set; }

    [Required]
    public long OrganizationId { get; set; }
    
    [ForeignKey("OrganizationId")]
    public Organization? Organization{ get; set; }
    
}
