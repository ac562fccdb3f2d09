/*
 * Records an item being taken by a person. It stores who took it, who entered the transition, a
 * required reason, the organization, notes and a date, plus an unmapped list of item view models
 * for callers.
 */
using Core.Db.Mongo;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class Transition
    {
        public Transition()
        {
            Items = new List<ItemViewModel>();
        }

        [Key]
        public long Id { get; set; }

        /// <summary>
        /// The taker is stored only as an id, with no navigation, unlike the transitioner and the
        /// reason.
        /// </summary>
        [Required(ErrorMessage = "Person taking the item.")]
        public long TakenById { get; set; }

        [Required(ErrorMessage = "User transitioning the item is required.")]
        public long TransitionedById { get; set; }
        [ForeignKey("TransitionedById")]
        public User TransitionedBy { get; set; }

        [Required(ErrorMessage = "Must provide a reason to transition an item.")]
        public long ReasonId { get; set; }

        [ForeignKey("ReasonId")]
        public CheckOutReason Reason { get; set; }

        public long OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }

        public string Notes { get; set; }

        public DateTimeOffset Date { get; set; }

        /// <summary>
        /// This list is not stored and starts empty through the constructor.
        /// </summary>
        [NotMapped]
        public ICollection<ItemViewModel> Items { get; set; }
    }
}
