/*
 * Fills fields on a transaction view model and uploads a medium from signature data. Both methods
 * are generic over a type constrained to ITransaction.
 */
using System.Threading.Tasks;
using Core.Db;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Helpers.GeneralViewModels;

namespace Core.Helpers.Transactions
{
    public interface ITransactionUpdateHelper
    {
        void FillTransactionFields<T>(TransactionViewModel<T> tx, long officeId, long orgId) where T: ITransaction;

        Task UploadMedium<T>(string sigData, long userId, TransactionMedium<T> medium) where T : ITransaction;
    }
}
