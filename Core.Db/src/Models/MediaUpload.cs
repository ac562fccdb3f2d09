/*
 * Entity for one queued media upload: when it was queued, its upload and media type, the file with
 * MD5 hashes taken before and after upload, the resulting media id, and an upload status kept both
 * as an enum and as text. It belongs to an organization, an office and a user, and their
 * navigation properties are left out of JSON. The four NotMapped properties are not columns, so
 * code must fill them after loading.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class MediaUpload
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        public DateTime QueueTimestamp { get; set; }
        public MediaUploadType UploadType { get; set; }
		public long MediaTypeId { get; set; }
        public string MacAddress { get; set; }
        public string File { get; set; }
        public string Md5BeforeUpload { get; set; }
        public string Md5AfterUpload { get; set; }
        public long MediaId { get; set; }
        public MediaUploadStatus UploadStatus { get; set; }
        public string UploadStatusString { get; set; }
        public long OrganizationId { get; set; }

        [ForeignKey("OrganizationId")]
        [JsonIgnore]
        public Organization Organization { get; set; }
        public long OfficeId { get; set; }

        [ForeignKey("OfficeId")]
        [JsonIgnore]
        public Office Office { get; set; }
        public long UserId { get; set; }

        [ForeignKey("UserId")]
        [JsonIgnore]
        public User User { get; set; }
        [NotMapped]
        public string MediaDescription { get; set; }

        #region Not in db (mapped manually)
        [NotMapped]
        public string Version { get; set; }
        [NotMapped]
        public bool IsOnPremiseFileServer { get; set; }
        [NotMapped]
        public long ServerId { get; set; }
        #endregion


    }

}
