/*
 * Attaches uploaded files to a stored transaction. The generic type chooses which table the
 * transaction is read from. Each file becomes an active Medium row in the transaction's root media
 * folder, and the transaction's media counter is increased. Changes are saved once per file before
 * a chain-of-custody entry with activity type Create is written for that file.
 */
using Core.Db;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Helpers.Media;

namespace Core.Helpers.Transactions
{
    public class TransactionMediaFilesHelper : ITransactionMediaFilesHelper
    {
        private readonly Func<TrackerContext> dbFactory;
        private readonly IMediaCocHelper mediaCocHelper;
        private readonly IMediaHelper mediaHelper;

        public TransactionMediaFilesHelper(Func<TrackerContext> dbFactory, IMediaCocHelper mediaCocHelper, IMediaHelper mediaHelper)
        {
            this.dbFactory = dbFactory;
            this.mediaCocHelper = mediaCocHelper;
            this.mediaHelper = mediaHelper;
        }

        public async Task AddTransactionMedia<K>(long userId, long transactionId, List<MediumFileData> mediumFileData, long orgId, long officeId, long? currentLanguageTemplateId)
        {
            // Null or empty input returns before any database work.
            if (mediumFileData == null || mediumFileData.Count == 0)
            {
                return;
            }

            // Any type other than the five transaction types maps to Item, which the switch below
            // rejects.
            var mediaType = this.GetMediaUploadType<K>();

            using (TrackerContext _db = dbFactory())
            {
                ITransaction transactionMediaData;

                switch (mediaType)
                {
                    case MediaUploadType.CheckIn:
                        // Single throws when no row has this id, so an unknown transaction id
                        // stops the upload before any media is added.
                        transactionMediaData = _db.CheckIns.Single(i => i.Id == transactionId);
                        break;
                    case MediaUploadType.CheckOut:
                        transactionMediaData = _db.CheckOuts.Single(i => i.Id == transactionId);
                        break;
                    case MediaUploadType.Transfer:
                        transactionMediaData = _db.Transfers.Single(i => i.Id == transactionId);
                        break;
                    case MediaUploadType.Move:
                        transactionMediaData = _db.Moves.Single(i => i.Id == transactionId);
                        break;
                    case MediaUploadType.Disposal:
                        transactionMediaData = _db.Disposals.Single(i => i.Id == transactionId);
                        break;
                    default:
                        throw new ArgumentException($"Invalid Unsupported Midia Upload Type : {mediaType} ");
                }

                foreach (MediumFileData file in mediumFileData)
                {
                    // The medium takes its upload fields from the file data and is placed in the
                    // transaction's RootMediaFolderId.
                    Medium medium = new Medium()
                    {
                        OldName = file.OldName,
                        Size = file.Size,
                        Name = file.Name,
                        ThumbnailName = file.ThumbnailName,
                        Hash = file.Hash,
                        Metadata = file.Metadata,
                        IsVideo = file.IsVideo,
                        VideoThumbnailUrl = file.VideoThumbnailUrl,
                        TempUrl = file.TempUrl,
                        TempUrlExpires = file.TempUrlExpires,
                        OnPremiseServerId = file.OnPremiseServerId,
                        //fill in other required info
                        MediaType = mediaType,
                        EntityId = transactionId,
                        UploadUserId = userId,
                        UploadDate = DateTime.UtcNow,
                        Active = true,
                        MediaFolderId = transactionMediaData.RootMediaFolderId,
                        OrganizationId = orgId,
                        OfficeId = officeId
                    };

                    mediaHelper.SetMediaLocation(medium, currentLanguageTemplateId);

                    _db.Media.Add(medium);
                    // The counter change is saved in the same SaveChangesAsync as the new medium.
                    transactionMediaData.MediaAmount++;

                    // Saving inside the loop gives the medium its generated Id before that Id is
                    // passed to the chain-of-custody entry.
                    await _db.SaveChangesAsync();

                    await mediaCocHelper.AddCoC(medium.MediaType, transactionId, medium.Id, userId, medium.MediaFolderId, ActivityType.Create);
                }
            }
        }

        protected MediaUploadType GetMediaUploadType<T>()
        {
            var mediaUploadType = MediaUploadType.Item;

            var sourceType = typeof(T);

            // Types are compared exactly, so a subclass of CheckIn or another transaction type
            // falls back to Item.
            if (sourceType == typeof(CheckIn))
            {
                mediaUploadType = MediaUploadType.CheckIn;
            }
            else if (sourceType == typeof(CheckOut))
            {
                mediaUploadType = MediaUploadType.CheckOut;
            }
            else if (sourceType == typeof(Transfer))
            {
                mediaUploadType = MediaUploadType.Transfer;
            }
            else if (sourceType == typeof(Move))
            {
                mediaUploadType = MediaUploadType.Move;
            }
            else if (sourceType == typeof(Disposal))
            {
                mediaUploadType = MediaUploadType.Disposal;
            }

            return mediaUploadType;
        }
    }
}
