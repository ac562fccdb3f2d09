/*
 * Assigns a supervisor to a user within a required organization. The supervisor is given as a
 * single user, a user group, or through both optional keys.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models;

public class UserSupervisor
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long Id { get; set; }
    
    public long UserId { get; set; }

    [ForeignKey("UserId")]
    [JsonIgnore]
    public User? User { get; set; }



    /// <summary>
    /// Both supervisor keys are nullable, so the model alone allows a row to name a user, a group,
    /// both or neither.
    /// </summary>
    public long? SupervisorUserId { get; set; }

    [ForeignKey("SupervisorUserId")]
    [JsonIgnore]
    public User? SupervisorUser { get; set; }


    public long? SupervisorUserGroupId { get; set; }

    [ForeignKey("SupervisorUserGroupId")]
    [JsonIgnore]
    public UserGroup? SupervisorUserGroup { get; set; }

    [Required]
    public long OrganizationId { get; set; }

    [ForeignKey("OrganizationId")]
    public Organization? Organization { get; set; }

    /// <summary>
    /// The disposition authorization task supervisor rows that refer to this row. It is virtual, so
    /// lazy-loading proxies can fill it when they are enabled.
    /// </summary>
    public virtual ICollection<DispositionAuthorizationTaskSupervisor>? DispositionAuthorizationTaskSupervisors { get; set; }
}
