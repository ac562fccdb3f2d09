using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    /// <summary>
    /// This model describes a m2m relationship between <see cref="Project"/> and <see cref="ConsultantOwner"/>
    /// </summary>
    public class ProjectConsultantOwner
    {
        /// <summary>
        /// Id of a project item
        /// </summary>
        public long Project_Id { get; set; }
        /// <summary>
        /// A FK relationship back to the project
        /// </summary>
        [ForeignKey(nameof(Project_Id))]
        public Project Project { get; set; }

        /// <summary>
        /// Id of a consultant owner item
        /// </summary>
        public long ConsultantOwner_Id { get; set; }
        /// <summary>
        /// A FK relationship back to the consultant owners
        /// </summary>
        [ForeignKey(nameof(ConsultantOwner_Id))]
        public ConsultantOwner ConsultantOwner { get; set; }
    }
}
