using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace Core.Db.Models
{
    /// <summary>
    /// A message between two users, tied to an assignment.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Primary Key
        /// </summary>
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// Assignment Linked To This Message
        /// </summary>
        [Required(ErrorMessage = "AssignmentId is required")]
        public long AssignmentId { get; set; }
        [ForeignKey("AssignmentId")]
        [JsonIgnore]
        public Assignment Assignment { get; set; }

        /// <summary>
        /// User Creating The Message
        /// </summary>
        [Required(ErrorMessage = "CreatorId is required")]
        public long CreatorId { get; set; }
        [ForeignKey("CreatorId")]
        [JsonIgnore]
        public User Creator { get; set; }

        /// <summary>
        /// User Receiving The Message
        /// </summary>
        [Required(ErrorMessage = "RecipientId is required")]
        public long RecipientId { get; set; }
        [ForeignKey("RecipientId")]
        [JsonIgnore]
        public User Recipient { get; set; }

        /// <summary>
        /// Subject Of The Message
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// Body Of The Message
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// Has the message been read?
        /// </summary>
        public bool Read { get; set; }

        /// <summary>
        /// Date/Time The Message Was Sent
        /// </summary>
        [Required(ErrorMessage = "Date is required")]
        public DateTimeOffset Date { get; set; }
    }
}
