/*
 * Generic photo record for an entity of type T, tied to an organisation. PhotoId is both its key
 * and the foreign key to T, so the photo shares the entity's id. Path is an in-memory default that
 * subclasses supply.
 */
using Core.Db.Helpers;
using MongoDB.Bson.Serialization.Attributes;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class Photo<T> where T : class
    {
        /// <summary>
        /// Not stored; it stays empty unless the DefaultPath constructor sets it.
        /// </summary>
        [NotMapped]
        public string Path { get; set; } = "";

        public Photo()
        { }
        public Photo(string DefaultPath)
        {
            Path = DefaultPath;
        }

        [Key]
        public long PhotoId { get; set; }

        [ForeignKey(nameof(PhotoId))]
        public T Entity { get; set; }

        public string Name { get; set; }
        public string OriginalName { get; set; }

        public long OrganizationId { get; set; }

        [ForeignKey(nameof(OrganizationId))]
        public Organization Organization { get; set; }
    }
}
