/*
 * Entity classes for media files. TransactionMedium<T> holds the file fields for the media rows
 * attached to a check-in, check-out, move, transfer or disposal, and each of those subclasses uses
 * the transaction's id as both its primary key and its foreign key. Medium extends MediumFileData
 * into the stored media record, with organization, office, category, folder and on-premise server
 * links, and adds explicit members for code that works through ICLPEntity, IHasOwner and
 * IClpEntityContainer. MediumSharedItem links a Medium to an organization.
 */
using Core.Db.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    /// <summary>
    /// Basic media entity
    /// </summary>
    public class TransactionMedium<T>
    {
        [Required(ErrorMessage = "Name is required")]
        public string Name { get; set; }

        public long Size { get; set; }

        [Required(ErrorMessage = "OldName is required")]
        public string OldName { get; set; }

        public string ThumbnailName { get; set; }

        [Required(ErrorMessage = "Hash is required")]
        public string Hash { get; set; }

        [Required(ErrorMessage = "UserId is required")]
        public long UploadUserId { get; set; }

        [ForeignKey("UploadUserId")]
        public User UploadUser { get; set; }

        [Required(ErrorMessage = "Upload date is required")]
        public DateTimeOffset UploadDate { get; set; }

        [Required(ErrorMessage = "Active is required")]
        public bool Active { get; set; }

        #region Not db mapped

        /// <summary>
        /// TempUrl and TempUrlExpires are not stored; they live only on the object and are gone
        /// when it is reloaded.
        /// </summary>
        [NotMapped]
        public string TempUrl { get; set; }

        [NotMapped]
        public DateTimeOffset TempUrlExpires { get; set; }

        #endregion
    }

    /// <summary>
    /// Medium inherits these file fields; the NotMapped members exist only on the object and are
    /// never read from or written to the database.
    /// </summary>
    public class MediumFileData
    {
        [Required(ErrorMessage = "OldName is required")]
        public string OldName { get; set; }
        public long Size { get; set; }
        public string Name { get; set; }
        public string ThumbnailName { get; set; }
        public string Hash { get; set; }
        public string Metadata { get; set; }

        public bool IsVideo { get; set; }

        [NotMapped]
        public string VideoThumbnailUrl { get; set; }

        [NotMapped]
        public string TempUrl { get; set; }

        [NotMapped]
        public DateTimeOffset TempUrlExpires { get; set; }

        [Required(ErrorMessage = "Upload date is required")]
        public DateTimeOffset UploadDate { get; set; }

        [NotMapped]
        public bool HasThumbnailAccess { get; set; }

        public long? OnPremiseServerId { get; set; }

        [NotMapped]
        public long MediaEmailId { get; set; }
    }

    public class Medium : MediumFileData, IDbEntity, ICLPEntity, IHasOwner, IClpEntityContainer
    {
        public long Id { get; set; }

        public MediaUploadType MediaType { get; set; }

        [EntityRef]
        public virtual long EntityId { get; set; }

        [Required(ErrorMessage = "UserId is required")]
        public long UploadUserId { get; set; }

        [ForeignKey("UploadUserId")]
        [JsonIgnore]
        public User UploadUser { get; set; }

        /// <summary>
        /// Not stored, and empty until code fills it; UploadUser itself is left out of JSON.
        /// </summary>
        [NotMapped]
        public string UploadUserEmail { get; set; }

        [Required(ErrorMessage = "Active is required")]
        public bool Active { get; set; }

        public bool IsDeleted { get; set; }

        public ICollection<MediumCoC> MediumCoCs { get; set; }

        #region Media locator system 2020

        public long OrganizationId { get; set; }
        public long? OfficeId { get; set; }
        public long? MediaCategoryId { get; set; }

        [ForeignKey("MediaCategoryId")]
        public MediaCategory MediaCategory { get; set; }
        public string Description { get; set; }

        [NotMapped]
        public string PrimaryCase { get; set; }

        /// <summary>
        /// Hides MediumFileData.OnPremiseServerId: code holding a Medium reference reaches this
        /// declaration, which carries the OnPremiseServer foreign key.
        /// </summary>
        public long? OnPremiseServerId { get; set; }

        [ForeignKey("OnPremiseServerId")]
        public OnPremiseServer OnPremiseServer { get; set; }

        public long? MediaFolderId { get; set; }

        [ForeignKey("MediaFolderId")]
        public MediaFolder MediaFolder { get; set; }


        /// <summary>
        /// Virtual navigation, left out of JSON, to the MediumSharedItem row whose MediumId points
        /// at this medium.
        /// </summary>
        [JsonIgnore]
        public virtual MediumSharedItem SharedItem { get; set; }


        #region Not in db (mapped manually)
        [NotMapped]
        public bool IsOpfs { get; set; }

        [NotMapped]
        public string MediaTypeName { get; set; }

        [NotMapped]
        public string FileLocation { get; set; }

        [NotMapped]
        public bool TempUrlLocal { get; set; }

        #endregion

        #endregion

        #region ICLPEntity implementation
        /// <summary>
        /// Reads OfficeId.Value, so accessing a medium with a null OfficeId through ICLPEntity
        /// throws InvalidOperationException.
        /// </summary>
        long ICLPEntity.OfficeId => this.OfficeId.Value;
        /// <summary>
        /// Through ICLPEntity a medium reports ModelType.Media and reports that it can be
        /// restricted.
        /// </summary>
        ModelType ICLPEntity.ModelType => ModelType.Media;
        bool ICLPEntity.CanBeRestricted => true;
        #endregion
        #region IHasOwner impementation
        [NotMapped]
        public bool IsForbidden { get; set; }
        /// <summary>
        /// OwnerId is always UploadUserId and has no setter, so the owner can only be changed
        /// through UploadUserId.
        /// </summary>
        [NotMapped]
        public long? OwnerId => UploadUserId;
        #endregion


        #region IClpEntityContainer implementation
        /// <summary>
        /// IsForbiddenToUpdate, EntityOrganizationId and ArchiveFolderPath are held in memory only
        /// and are not columns.
        /// </summary>
        [NotMapped]
        public bool IsForbiddenToUpdate { get; set; }

        [NotMapped]
        public long EntityOrganizationId { get; set; }
        [NotMapped]
        public string ArchiveFolderPath { get; set; }
        /// <summary>
        /// Code that reaches the entity through IClpEntityContainer gets this same medium object
        /// back.
        /// </summary>
        ICLPEntity IClpEntityContainer.Entity => this;
        #endregion
    }

    /// <summary>
    /// Db entity for media check in
    /// </summary>
    public class MediumCheckIn : TransactionMedium<CheckIn>
    {
        /// <summary>
        /// Key together with ForeignKey makes CheckInId both the primary key and the link to
        /// CheckIn, so each check-in has at most one MediumCheckIn row.
        /// </summary>
        [Key]
        [ForeignKey("CheckIn")]
        public long CheckInId { get; set; }
        public virtual CheckIn CheckIn { get; set; }
    }

    /// <summary>
    /// Db entity for media check out
    /// </summary>
    public class MediumCheckOut : TransactionMedium<CheckOut>
    {
        /// <summary>
        /// Shared key with CheckOut, as in MediumCheckIn: at most one row per check-out.
        /// </summary>
        [Key]
        [ForeignKey("CheckOut")]
        public long CheckOutId { get; set; }
        public virtual CheckOut CheckOut { get; set; }
    }
    public class MediumMove : TransactionMedium<Move>
    {
        /// <summary>
        /// Shared key with Move: at most one MediumMove row per move.
        /// </summary>
        [Key]
        [ForeignKey("Move")]
        public long MoveId { get; set; }
        public virtual Move Move { get; set; }
    }
    public class MediumTransfer : TransactionMedium<Transfer>
    {
        /// <summary>
        /// Shared key with Transfer: at most one MediumTransfer row per transfer.
        /// </summary>
        [Key]
        [ForeignKey("Transfer")]
        public long TransferId { get; set; }
        public virtual Transfer Transfer { get; set; }
    }
    public class MediumDisposal : TransactionMedium<Disposal>
    {
        /// <summary>
        /// Shared key with Disposal: at most one MediumDisposal row per disposal.
        /// </summary>
        [Key]
        [ForeignKey("Disposal")]
        public long DisposalId { get; set; }
        public virtual Disposal Disposal { get; set; }
    }

    /// <summary>
    /// Links one Medium to the organization named by ItemCreatingOrgId, with a flag for whether the
    /// item has been returned.
    /// </summary>
    public class MediumSharedItem
    {
        /// <summary>
        /// Db unique id
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        public long MediumId { get; set; }

        [ForeignKey("MediumId")]
        public Medium Medium { get; set; }
        public long ItemCreatingOrgId { get; set; }
        [ForeignKey("ItemCreatingOrgId")]
        public Organization ItemCreatingOrg { get; set; }
        public bool IsItemReturned { get; set; }
    }

}
