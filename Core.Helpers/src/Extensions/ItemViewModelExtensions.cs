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
        /// The fields that numbering a new child item reads, taken from the item document itself
        /// without the cache or database lookups of ItemViewModelConverterBase: SequentialCaseId,
        /// Locked and the SequentialCaseId of each child reference (empty when it has none).
        /// </summary>
        public static ItemViewModel ToItemViewModel(this BsonDocument item) => new ItemViewModel
        {
            SequentialCaseId = item.GetValue("SequentialCaseId", BsonNull.Value).ToNestedSection()?.ToString() ?? string.Empty,
            Locked = item.GetValue("Locked", false).ToBoolean(),
            ChildItems = item.GetValue("ChildItems", BsonNull.Value) is BsonArray children
                ? children.Select(c => new ChildItemViewModel
                {
                    SequentialCaseId = c.AsBsonDocument.GetValue("SequentialCaseId", BsonNull.Value).ToNullString() ?? string.Empty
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
