/*
 * Stores a base64 signature image as a randomly named PNG and stamps a transaction with date,
 * organization, office and notes defaults.
 */
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Helpers.Files;
using Core.Helpers.GeneralViewModels;

namespace Core.Helpers.Transactions
{
    public class TransactionUpdateHelper : ITransactionUpdateHelper
    {
        private readonly IMediaStorageFileHelper mediaStorageFileHelper;

        public TransactionUpdateHelper(IMediaStorageFileHelper mediaStorageFileHelper)
        {
            this.mediaStorageFileHelper = mediaStorageFileHelper;
        }

        public async Task UploadMedium<T>(string sigData, long userId, TransactionMedium<T> medium) where T : ITransaction
        {
            // Convert.FromBase64String throws FormatException when sigData is not valid base64.
            var ms = new MemoryStream(Convert.FromBase64String(sigData));

            medium.OldName = $"sigupload.png";

            //must have file attributes to save
            medium.UploadUserId = userId;
            medium.UploadDate = DateTime.UtcNow;
            medium.Active = true;

            //Initial settings could likely be better, but it creates a png at the path vs /sigs/ for a site
            medium.Name = $"{Path.GetFileNameWithoutExtension(Path.GetRandomFileName())}.png";

            medium.Hash = mediaStorageFileHelper.MD5FromStream(ms);
            // The stream is rewound after hashing so the upload starts at the first byte.
            ms.Seek(0, SeekOrigin.Begin);

            await mediaStorageFileHelper.Stream(ms, medium.Name);

            ms.Close();
        }

        public void FillTransactionFields<T>(TransactionViewModel<T> tx, long officeId, long orgId) where T : ITransaction
        {
            // The date is always set to the current UTC time, replacing any value the client
            // supplied.
            tx.Transaction.Date = DateTime.UtcNow;
            tx.Transaction.OrganizationId = orgId;
            tx.Transaction.OfficeId = officeId;

            //handle non-required props
            if (string.IsNullOrWhiteSpace(tx.Transaction.Notes))
            {
                // Null or whitespace notes are stored as an empty string.
                tx.Transaction.Notes = string.Empty;
            }
        }
    }
}
