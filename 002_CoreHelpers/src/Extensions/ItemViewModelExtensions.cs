using Core.Db.Helpers;
using Core.Db.Mongo;
using MongoDB.Bson;

namespace Core.Helpers.Extensions
{
    /// <summary>
    /// Conversions of item documents and item view models.
    /// </summary>
    public static class ItemViewModelExtensions
    {
        /// <summary>
        /// The fields stored on the item document itself, without the cache or database lookups
        /// of ItemViewModelConverterBase: ids, numbers, description, Locked and ChildItems. A child
        /// reference without SequentialCaseId gets an empty one.
        /// </summary>
        public static ItemViewModel ToItemViewModel(this BsonDocument item) => new ItemViewModel
        {
            Id = item["_id"].ToInt64(),
            Description = item.GetValue("Description", BsonNull.Value).ToNullSafeString(),
            CreatingOrgId = item.GetValue("CreatingOrgId", 0L).ToInt64(),
            CurrentOfficeId = item.GetValue("CurrentOfficeId", 0L).ToInt64(),
            PrimaryCaseId = item.GetValue("PrimaryCaseId", 0L).ToInt64(),
            SequentialOrgId = item.GetValue("SequentialOrgId", 0L).ToInt64(),
            SequentialCaseId = item.GetValue("SequentialCaseId", BsonNull.Value).ToNestedSection()?.ToString() ?? string.Empty,
            Locked = item.GetValue("Locked", false).ToBoolean(),
            ChildItems = item.GetValue("ChildItems", BsonNull.Value) is BsonArray children
                ? children.Select(c => c.AsBsonDocument).Select(c => new ChildItemViewModel
                {
                    Id = c["_id"].ToInt64(),
                    Description = c.GetValue("Description", BsonNull.Value).ToNullSafeString(),
                    SequentialOrgId = c.GetValue("SequentialOrgId", 0L).ToInt64(),
                    SequentialCaseId = c.GetValue("SequentialCaseId", BsonNull.Value).ToNullSafeString() ?? string.Empty
                }).ToList()
                : new List<ChildItemViewModel>()
        };

        /// <summary>
        /// The item text that a confirmation message shows: the selected text, or "CLP Restricted"
        /// for an item the user may not see.
        /// </summary>
        public static string ToConfirmationGenericModel(this ItemViewModelList item, Func<ItemViewModelList, string> text) =>
            item.IsForbidden ? "CLP Restricted" : text(item);
    }
}
