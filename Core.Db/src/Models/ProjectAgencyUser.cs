using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    /// <summary>
    /// This model describes a m2m relationship between <see cref="Project"/> and <see cref="AgencyUser"/>
    /// </summary>
    public class ProjectAgencyUser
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
        /// Id of an agency user item
        /// </summary>
        public long AgencyUser_Id { get; set; }
        /// <summary>
        /// A FK relationship back to the Agency User
        /// </summary>
        [ForeignKey(nameof(AgencyUser_Id))]
        public AgencyUser AgencyUser { get; set; }
    }
}
