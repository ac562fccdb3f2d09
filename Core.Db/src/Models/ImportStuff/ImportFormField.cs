/*
 * Groups DictionaryItem form fields under one ImportQueue, whose FormFields collection holds these
 * rows.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models.ImportStuff
{
    public class ImportFormField
    {
        public long Id { get; set; }

        public virtual ICollection<DictionaryItem> FormFields { get; set; } = new List<DictionaryItem>();

        public long ImportQueueId { get; set; }

        [ForeignKey(nameof(ImportQueueId))]
        public ImportQueue ImportQueue { get; set; } = null!;
    }
}
