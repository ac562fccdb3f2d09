/*
 * Plain holder for one media item's fields, with setters and no logic; System supplies
 * DateTimeOffset.
 */
using System;

namespace Core.Db.Mongo
{
    public class MediumItemViewModel
    {
        public long Id { get; set; }
        public long EntityId { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
        public string OldName { get; set; }
        public string ThumbnailName { get; set; }
        public string Hash { get; set; }
        public string PrimaryCase { get; set; }
        public long UploadUserId { get; set; }
        public DateTimeOffset UploadDate { get; set; }
        public bool Active { get; set; }
        public string tempUrl { get; set; }
        public DateTimeOffset tempUrlExpires { get; set; }
        /// <summary>
        /// MediaCategoryId is the only nullable id, so an item can have no category; unset longs
        /// read 0 and unset dates read DateTimeOffset.MinValue.
        /// </summary>
        public long? MediaCategoryId { get; set; }
        public string Description { get; set; }
        public string Metadata { get; set; }
    }
}
