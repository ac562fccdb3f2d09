/*
 * Entity classes for moves. MoveBase holds the move's fields: who moved it, the target location
 * with its path and lineage strings, notes, date, organization and office, plus an unmapped Items
 * list and the stored MoveItem rows. Move adds a database-generated id and creation time, update
 * and delete markers, a linked MediumMove and media fields. MoveItem is the row that ties a
 * TransactionItem to its Move.
 */
using Core.Db.Helpers;
using Core.Db.Mongo;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class Move : MoveBase, ITransaction
    {
        public Move()
        {

        }
        #region Properties
        /// <summary>
        /// Overrides MoveBase.Id, which is marked DatabaseGeneratedOption.None; on Move the
        /// database assigns the id on insert instead.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public override long Id { get; set; }

        /// <summary>
        /// Computed: the database supplies this value and Entity Framework reads it back after
        /// saving.
        /// </summary>
        [Required, DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTimeOffset CreateDateTime { get; set; }

        public DateTimeOffset? UpdatedDateTime { get; set; }

        public bool? IsDeleted { get; set; }

        public virtual MediumMove MediumMove { get; set; }

        public long? RootMediaFolderId { get; set; }
        public int MediaAmount { get; set; }

        #endregion Properties
    }
    public abstract class MoveBase
    {
        /// <summary>
        /// Items starts as an empty list so callers can add to it without a null check; ItemIds
        /// gets the same through its initializer.
        /// </summary>
        public MoveBase()
        {
            Items = new List<ItemViewModel>();
        }
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public virtual long Id { get; set; }

        [Required(ErrorMessage = "MoveById is required.")]
        public long MovedById { get; set; }
        [ForeignKey("MovedById")]
        public User MovedBy { get; set; }

        public long LocationId { get; set; }

        [ForeignKey("LocationId")]
        public Location Location { get; set; }
        public string LocationFullPath { get; set; }
        public string LocationLineage { get; set; }
        public string Notes { get; set; }
        public DateTimeOffset Date { get; set; }

        public long OrganizationId { get; set; }

        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }
        public long OfficeId { get; set; }

        [ForeignKey("OfficeId")]
        public Office Office { get; set; }

        /// <summary>
        /// Not stored: Items carries view models in memory only, while ItemIds holds the MoveItem
        /// rows that are saved.
        /// </summary>
        [NotMapped]
        public ICollection<ItemViewModel> Items { get; set; }

        public ICollection<MoveItem> ItemIds { get; set; } = new List<MoveItem>();
    }

    public class MoveItem : TransactionItem
    {
        public long MoveId { get; set; }
        [ForeignKey("MoveId")]
        public Move Move { get; set; }
    }
}
