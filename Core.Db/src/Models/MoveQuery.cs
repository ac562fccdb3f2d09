/*
 * Entity storing a query string attached to a Move, with its processing status kept both as an
 * enum and as text.
 */
using Core.Db.Models;
using Core.Db.Models.TransactionByQuery;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class MoveQuery
    {
        #region Properties
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public virtual long Id { get; set; }
        public string Query { get; set; }

        /// <summary>
        /// The foreign key to Move, so every MoveQuery row must refer to an existing move.
        /// </summary>
        public long MoveId { get; set; }
        [ForeignKey("MoveId")]
        public Move Move { get; set; }

        public TransactionByQueryStatusEnum Status { get; set; }
        public string StatusText { get; set; }
        #endregion Properties
    }
}
