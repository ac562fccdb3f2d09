/*
 * Handles item transactions in two layers. The CreateX methods take a TransactionViewModel with
 * user rights and context and return a string. The matching ToDbs methods take a list of
 * ItemViewModel and the transaction object and return no value. Helpers update item location info,
 * check whether items come from a different office, and convert transaction values on an item.
 */
using Core.Db;
using Core.Db.Models;
using Core.Helpers.GeneralViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Db.Mongo;

namespace Core.Helpers.Transactions
{
    public interface IItemTransactionHelper
    {
        /// <summary>
        /// isUndisposalRequest defaults to false; CreateCheckInUndispose takes the same parameters
        /// without it.
        /// </summary>
        Task<string> CreateCheckIn(TransactionViewModel<CheckIn> tx, long userId, bool isAdmin, bool isOrgAdmin, long orgId, long officeId, long languageTemplateId, bool isUndisposalRequest = false);

        Task CreateCheckinToDbs(List<ItemViewModel> items, CheckIn checkin);

        Task<string> CreateCheckInUndispose(TransactionViewModel<CheckIn> tx, long userId, bool isAdmin, bool isOrgAdmin, long orgId, long officeId, long languageTemplateId);

        /// <summary>
        /// Move is the only create method with container options: addToContainer and
        /// useContainerAutoNumbering default to false, and locationStr defaults to empty.
        /// </summary>
        Task<string> CreateMove(TransactionViewModel<Move> tx, long userId, bool isAdmin, bool isOrgAdmin, long orgId, long officeId, long languageTemplateId, bool addToContainer = false, string locationStr = "", bool useContainerAutoNumbering = false);

        Task CreateMoveToDbs(List<ItemViewModel> items, Move move);

        Task<string> CreateTransfer(TransactionViewModel<Transfer> tx, long userId, bool isAdmin, bool isOrgAdmin, long orgId, long officeId, long languageTemplateId);

        Task CreateTransferToDbs(List<ItemViewModel> items, Transfer transfer);

        Task<string> CreateCheckOut(TransactionViewModel<CheckOut> tx, long userId, bool isAdmin, bool isOrgAdmin, long orgId, long officeId, long languageTemplateId);

        /// <summary>
        /// Of the ToDbs methods, only the checkout one takes two extra org item sharing flags.
        /// </summary>
        Task CreateCheckOutToDbs(List<ItemViewModel> items, CheckOut checkout, bool isOrgItemSharingCheckOut,
            bool isOrgItemSharingCheckOutFromCreatingOrg);

        Task<string> CreateDisposal(TransactionViewModel<Disposal> tx, long userId, bool isAdmin, bool isOrgAdmin, long orgId, long officeId, long languageTemplateId);

        Task CreateDisposalToDbs(List<ItemViewModel> items, Disposal disposal);

        /// <summary>
        /// Synchronous and returns a string; locationId defaults to 0 and locationName to empty.
        /// </summary>
        string UpdateLocationInfo(ItemViewModel item, bool locationRequired, long locationId = 0, string locationName = "");

        /// <summary>
        /// Takes an array of item ids and a single office id.
        /// </summary>
        Task<bool> AreItemsFromDifferentOffice(long[] itemIds, long officeId);

        /// <summary>
        /// Works on any IItemVMTransactionsInfo; notAfterDate is optional and null by default.
        /// </summary>
        void ConvertTransactionValues(IItemVMTransactionsInfo item, DateTimeOffset? notAfterDate = null);
    }
}
