/*
 * Models task assignments for Entity Framework. AssignmentBase holds the columns and required
 * fields shared by Assignment, the live row with an identity Id and timestamps, and
 * AssignmentHistory, whose own identity is HistoryId and which links the HistoryUser. The
 * Newtonsoft JsonIgnore attributes keep the User and status navigations out of serialized output,
 * leaving only their ids.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Core.Db.Helpers;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Core.Db.Models
{
    //Name Assigned cases doesnt work so Assignment
    public class Assignment : AssignmentBase, IHasHistory, IEntity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public override long Id { get; set; }

        /// <summary>
        /// Computed, so Entity Framework leaves this value to the database on insert and update and
        /// reads it back afterwards.
        /// </summary>
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTimeOffset CreateDateTime { get; set; }
        public DateTimeOffset? UpdatedDateTime { get; set; }
        public bool? IsDeleted { get; set; }
    }
    public class AssignmentHistory : AssignmentBase, IHistory
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long HistoryId { get; set; }

        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime TimeStamp { get; set; }


        public long HistoryUserId { get; set; }
        [ForeignKey("HistoryUserId")]
        public User HistoryUser { get; set; }
    }
    public abstract class AssignmentBase
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public virtual long Id { get; set; }

        [Required(ErrorMessage = "CreatorId is required")]
        public long CreatorId { get; set; }

        [ForeignKey("CreatorId")]
        [JsonIgnore]
        public User Creator { get; set; }

        [Required(ErrorMessage = "AssignedToId is required")]
        public long AssigneeId { get; set; }

        [ForeignKey("AssigneeId")]
        [JsonIgnore]
        public User Assignee { get; set; }


        [Required(ErrorMessage = "StatusId is required")]
        public long StatusId { get; set; }
        [ForeignKey("StatusId")]
        [JsonIgnore]
        public AssignmentStatus AssignmentStatus { get; set; }

        [Required(ErrorMessage="Title of the task")]
        public string Title { get; set; }

        [Required(ErrorMessage = "Date is required")]
        public DateTimeOffset Date { get; set; }

        [Required(ErrorMessage = "Active is required")]
        public bool Active { get; set; }
        

        /// <summary>
        /// NotMapped, so Items is not stored with the assignment and must be filled separately;
        /// Messages is mapped as a relationship.
        /// </summary>
        [NotMapped]
        public System.Collections.Generic.ICollection<Mongo.ItemViewModel> Items { get; set; }
        public System.Collections.Generic.ICollection<Message> Messages { get; set; }

        /// <summary>
        /// Starts both collections empty so code can add to them on a new instance without a null
        /// check.
        /// </summary>
        public AssignmentBase()
        {
            Messages = new System.Collections.Generic.List<Message>();
            Items = new System.Collections.Generic.List<Mongo.ItemViewModel>();
        }
    }
}
