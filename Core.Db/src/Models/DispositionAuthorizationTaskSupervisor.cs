/*
 * Join entity linking one Tsk row to one UserSupervisor row through Tsk_Id and UserSupervisor_Id.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class DispositionAuthorizationTaskSupervisor
    {
        public long Tsk_Id { get; set; }
        [ForeignKey("Tsk_Id")]
        public Tsk Task { get; set; }
        public long UserSupervisor_Id { get; set; }
        [ForeignKey("UserSupervisor_Id")]
        public UserSupervisor UserSupervisor { get; set; }
    }
}
