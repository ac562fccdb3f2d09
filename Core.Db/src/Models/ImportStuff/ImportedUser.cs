/*
 * Maps a user id from imported data to the user created for it, with the import time and optional
 * links to an organization and a queue.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models.ImportStuff
{
    public class ImportedUser
    {
        [Key]
        public long Id { get; set; }

        public long NewUserId { get; set; }

        [ForeignKey(nameof(NewUserId))]
        public User User { get; set; } = null!;

        public long OldUserId { get; set; }

        public DateTimeOffset ImportTime { get; set; }

        public long? OrganizationId { get; set; }

        [ForeignKey(nameof(OrganizationId))]
        public Organization Organization { get; set; } = null!;

        /// <summary>
        /// The key is nullable, so ImportQueue can be null at run time; null! only quiets the
        /// compiler.
        /// </summary>
        public long? ImportQuequeId { get; set; }

        [ForeignKey(nameof(ImportQuequeId))]
        public ImportQueue ImportQueue { get; set; } = null!;
    }
}
