using AutoMapper;
using Core.Db.ElasticSearch;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Extensions;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Locations;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using System.Collections;
using static Core.Db.Helpers.StringToNestedSectionExtention;

namespace Core.Helpers.Automapper
{
    /// <summary>
    /// The maps that the library's own Map, ProjectTo and AutoMap calls need, and the converters
    /// registered for their pairs. The host adds this profile and registers
    /// ItemViewModelConverterBase, which the item document maps fetch through the service
    /// constructor.
    /// </summary>
    public class AutomapperProfile : Profile
    {
        public AutomapperProfile()
        {
            // AutoMapper 10.1.1 on .NET 10 fails to build maps from enumerable sources (BsonDocument)
            // while it scans LINQ extension methods for flattening.
            ShouldMapMethod = _ => false;

            CreateMap<BsonDocument, ItemViewModel>()
                .ConvertUsing((s, d, ctx) => Items(ctx).Convert(s, Condense(ctx), d));
            CreateMap<BsonDocument, ItemViewModelList>()
                .ConvertUsing((s, d, ctx) => (ItemViewModelList)Items(ctx).Convert(s, Condense(ctx), d ?? new ItemViewModelList()));
            CreateMap<BsonDocument, TagViewModel>().ConvertUsing((s, d) => FromDocument(s, d ?? new TagViewModel()));
            CreateMap<BsonDocument, BarcodeViewModel>().ConvertUsing((s, d) => FromDocument(s, d ?? new BarcodeViewModel()));
            CreateMap<BsonDocument, ChildItemViewModel>().ConvertUsing((s, d) => FromDocument(s, d ?? new ChildItemViewModel()));
            // The store holds Data as a document; the property is a string.
            CreateMap<BsonDocument, FormDatumItemMongo>().ConvertUsing((s, d) => FromFormDocument(s, d ?? new FormDatumItemMongo()));
            CreateMap<BsonDocument, ManualInventoryItem>().ConvertUsing((s, d) => FromItemDocument(s, d ?? new ManualInventoryItem()));
            // A case's display text is its number.
            CreateMap<BsonDocument, CaseListViewModel>()
                .ForMember(d => d.Text, o => o.MapFrom(s => s.Contains("CaseNumber") ? s["CaseNumber"].AsString : null));
            // The ES maps feed partial Doc() updates: fields left null are not sent, so the lists
            // already indexed are not wiped by the empty lists the ES classes start with.
            CreateMap<BsonDocument, ItemViewModelES>().ConvertUsing((s, d) =>
            {
                var item = FromDocument(s, d ?? WithNulls(new ItemViewModelES()), nameof(ItemViewModelES.FormData), nameof(ItemViewModelES.SequentialCaseId));
                item.SequentialCaseId = SequentialCaseId(s);
                return item;
            });
            CreateMap<BsonDocument, CaseViewModelES>().ConvertUsing((s, d) => FromDocument(s, d ?? WithNulls(new CaseViewModelES()), nameof(CaseViewModelES.FormData)));

            // The index holds media ids and FormDataES records, not the view model's types.
            CreateMap<ItemViewModelES, ItemViewModelList>()
                .ForMember(d => d.Media, o => o.Ignore())
                .ForMember(d => d.MediaIds, o => o.MapFrom(s => s.Media))
                .ForMember(d => d.FormData, o => o.Ignore());
            CreateMap<PersonViewModelES, PersonViewModelList>()
                .ForMember(d => d.FormData, o => o.Ignore());
            CreateMap<CaseViewModelES, CaseViewModelList>()
                .ForMember(d => d.Media, o => o.Ignore())
                .ForMember(d => d.FormData, o => o.Ignore());
            // The index id ("item-note-3") is not the note's id.
            CreateMap<NoteViewModelES, NoteViewModel>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.OriginalNoteId))
                .ForMember(d => d.NoteCategory, o => o.MapFrom(s => s.NoteCategoryName));

            // Projected by ProjectTo, so only expressions; the name is joined without a space as in
            // the report's own projections.
            CreateMap<DiscrepancyReportSummary, DrSummaryViewModel>()
                .ForMember(d => d.AuditLocationName, o => o.MapFrom(s => s.Location.Name))
                .ForMember(d => d.AllLocationIds, o => o.MapFrom(s => s.AllLocations.Select(l => l.Id)))
                .ForMember(d => d.CreatedByName, o => o.MapFrom(s => s.User.FirstName + s.User.LastName));
            CreateMap<LocationAndSublocationsGuidBarcode, LocationsAndSublocationsViewModel>();
            CreateMap<DiscrepancyReportScannedItemViewModel, DiscrepancyReportScannedItem>();

            CreateMap<Tsk, EditedTaskBasicInfo>()
                .ForMember(d => d.AssignedUserIds, o => o.MapFrom(s => s.AssignedUsers.Select(u => u.User_Id).ToList()))
                .ForMember(d => d.UserGroupIds, o => o.MapFrom(s => s.UserGroups.Select(g => g.UserGroup_Id).ToList()));
            // The task list shows the members of EntityTaskViewModelConverter's brief view.
            CreateMap<Tsk, TaskViewModel>()
                .ForMember(d => d.UserId, o => o.MapFrom(s => s.User_Id))
                .ForMember(d => d.UserGroupId, o => o.MapFrom(s => s.UserGroup_Id))
                .ForMember(d => d.SourceId, o => o.MapFrom(s => s.Source))
                .ForMember(d => d.StatusId, o => o.MapFrom(s => s.Status))
                .ForMember(d => d.Message, o => o.MapFrom((s, d, m, ctx) => Detailed(ctx) ? s.Message : string.Empty))
                .ForMember(d => d.AssignedUsers, o => o.MapFrom((s, d, m, ctx) => s.AssignedUsers.Select(au => new TypeaheadResult<long>
                {
                    Id = au.User.Id,
                    Text = au.User.Name + (Detailed(ctx) ? $" ({au.User.UserName})" : string.Empty)
                }).ToList()))
                .ForMember(d => d.UserGroups, o => o.MapFrom(s => s.UserGroups.Select(ug => new TypeaheadResult<long> { Id = ug.UserGroup.Id, Text = ug.UserGroup.Name })))
                // Set after the map, since a mapped null list would become an empty one.
                .ForMember(d => d.Notes, o => o.Ignore())
                .AfterMap((s, d, ctx) => d.Notes = Detailed(ctx) ? s.Notes.ToList() : null);

            CreateMap<Tsk, EntityTaskViewModel>().ConvertUsing<EntityTaskViewModelConverter>();
            CreateMap<BsonDocument, ItemHistory>().ConvertUsing<ItemHistoryConverter>();
            CreateMap<BsonDocument, ItemCaseViewModelList>().ConvertUsing<ItemCaseViewModelListConverter>();
            CreateMap<ItemHistory, ItemHistoryViewModel>();
            CreateMap<ItemHistory, ItemHistoryViewModelList>();
            CreateMap<ItemHistoryMongo, ItemHistoryViewModel>().ConvertUsing<ItemHistoryMongoToItemHistoryViewModelConverter>();
            CreateMap<ItemHistoryMongo, ItemHistoryViewModelList>().ConvertUsing<ItemHistoryMongoToItemHistoryViewModelListConverter>();
        }

        /// <summary>
        /// Fills each writable property not in skip from the field of the same name (_id for Id).
        /// A missing field or a stored null leaves the property as it is.
        /// </summary>
        internal static T FromDocument<T>(BsonDocument source, T destination, params string[] skip)
        {
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite && !skip.Contains(p.Name)))
            {
                var name = property.Name == "Id" ? "_id" : property.Name;
                if (!source.TryGetValue(name, out var value) || value.IsBsonNull)
                    continue;
                using var reader = new BsonDocumentReader(new BsonDocument("v", value));
                reader.ReadStartDocument();
                reader.ReadName();
                property.SetValue(destination, BsonSerializer.Deserialize(reader, property.PropertyType));
            }
            return destination;
        }

        private static FormDatumItemMongo FromFormDocument(BsonDocument source, FormDatumItemMongo destination)
        {
            FromDocument(source, destination, nameof(FormDatumItemMongo.Data));
            if (source.TryGetValue(nameof(FormDatumItemMongo.Data), out var data) && !data.IsBsonNull)
                destination.Data = data.IsString ? data.AsString : data.ToJson();
            return destination;
        }

        /// <summary>
        /// Barcodes holds the lower-cased values (ValueLC) that the scans are compared with;
        /// PrimaryCaseNumber is left for the callers to fill.
        /// </summary>
        private static ManualInventoryItem FromItemDocument(BsonDocument source, ManualInventoryItem destination)
        {
            FromDocument(source, destination, nameof(ManualInventoryItem.Barcodes), nameof(ManualInventoryItem.SequentialCaseId), nameof(ManualInventoryItem.PrimaryCaseNumber));
            destination.Barcodes = source.GetValue("Barcodes", BsonNull.Value) is BsonArray barcodes
                ? barcodes.Select(b => b["ValueLC"].AsString).ToList()
                : new List<string>();
            destination.SequentialCaseId = SequentialCaseId(source);
            return destination;
        }

        /// <summary>
        /// The dotted form of the stored nested section, or an empty string, as the item converter
        /// gives it.
        /// </summary>
        private static string SequentialCaseId(BsonDocument source)
        {
            return source.GetValue("SequentialCaseId", BsonNull.Value).ToNestedSection()?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Sets every string and collection property to null.
        /// </summary>
        private static T WithNulls<T>(T destination)
        {
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite && (p.PropertyType == typeof(string) || typeof(IEnumerable).IsAssignableFrom(p.PropertyType))))
                property.SetValue(destination, null);
            return destination;
        }

        /// <summary>
        /// The condense flag that AutoMapItems passes in the mapping options; without it the item
        /// is mapped in full.
        /// </summary>
        private static bool Condense(ResolutionContext ctx)
        {
            return ctx.Options.Items.TryGetValue(MapperExtensions.CondenseResults, out var condense) && (bool)condense;
        }

        private static bool Detailed(ResolutionContext ctx)
        {
            return (bool)ctx.Options.Items[EntityTaskViewModelConverter.DetailedView];
        }

        private static ItemViewModelConverterBase Items(ResolutionContext ctx)
        {
            return (ItemViewModelConverterBase)ctx.Options.ServiceCtor(typeof(ItemViewModelConverterBase));
        }
    }
}
