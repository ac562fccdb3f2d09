/*
 * Fills in display and association details for media records and answers media and folder queries,
 * using a relational context for media, folders and transaction rows and MongoDB collections for
 * items, cases and people. A typical list request goes through GetMedia, which loads one entity's
 * media for a folder through the shared query builders and then runs SetMediumDetails on each
 * record to set its location text, access flags, type name and thumbnail URL. Case numbers are
 * resolved in two hops, from an item's PrimaryCaseId to the cases collection, for single media,
 * for batches and for the HTML association list built for emails. Folders are linked through
 * ancestor/descendant tree rows with a level, where level 0 is a folder's row to itself and level
 * 1 is read as its direct parent. Most methods create and dispose their own context from the
 * factory, while the private query builders and SetMediaCountForMediaFolder work on a context
 * passed in by the caller.
 */
using AutoMapper;
using Core.Db;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Files;
using Core.Helpers.Permissions;
using Core.Helpers.Translations;
using Microsoft.EntityFrameworkCore;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Core.Misc;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text;
using MoreLinq;
using Core.Helpers.GeneralViewModels;

namespace Core.Helpers.Media
{
	public class MediaHelper : IMediaHelper
	{
		/// <summary>
		/// Produces a new context on each call; the methods that request one dispose it with a
		/// using declaration when they finish.
		/// </summary>
		private readonly Func<TrackerContext> _dbFactory;
		private readonly ITranslationsHelperBase _translationsHelperBase;
		private readonly IMongoFactory _mongoFactory;
		private readonly IMediaStorageFileHelper _mediaStorageFileHelper;
		private readonly IPermissionsHelper _permissionsHelper;
		public MediaHelper(Func<TrackerContext> dbFactory, ITranslationsHelperBase translationsHelperBase, IMongoFactory mongoFactory,
			IMediaStorageFileHelper mediaStorageFileHelper, IPermissionsHelper permissionsHelper)
		{
			_dbFactory = dbFactory;
			_translationsHelperBase = translationsHelperBase;
			_mongoFactory = mongoFactory;
			_mediaStorageFileHelper = mediaStorageFileHelper;
			_permissionsHelper = permissionsHelper;
		}

		/// <summary>
		/// Sets FileLocation to a translated heading: the safe-cloud heading when the medium has no
		/// on-premise server id, otherwise the on-premise heading. Unsaved media (Id 0) are left
		/// unchanged.
		/// </summary>
		public void SetMediaLocation(Medium medium, long? languageTemplateId = null)
		{
			string fileLocationSafeCloud = null, fileLocationOnPremise = null;

			if (medium.Id == 0)
				return;

			if (!medium.OnPremiseServerId.HasValue)
			{
				if (fileLocationSafeCloud == null)
					fileLocationSafeCloud = _translationsHelperBase.TranslateHeadings(new string[] { "MEDIA.FILE_LOCATION.SAFE_CLOUD" }, medium.OrganizationId, languageTemplateId);

				medium.FileLocation = fileLocationSafeCloud;
			}
			else
			{
				if (fileLocationOnPremise == null)
					fileLocationOnPremise = _translationsHelperBase.TranslateHeadings(new string[] { "MEDIA.FILE_LOCATION.ON_PREMISE" }, medium.OrganizationId, languageTemplateId);

				// The server navigation may be unloaded even when its id is set, so the name is
				// read null-safely. A server named Lab1 yields the on-premise heading followed by
				// " - Lab1"; a null or empty name leaves the heading alone.
				string onPremiseServerName = medium.OnPremiseServer?.Name;

				medium.FileLocation = !string.IsNullOrEmpty(onPremiseServerName) ? fileLocationOnPremise + " - " + onPremiseServerName : fileLocationOnPremise;
			}
		}

		/// <summary>
		/// Resolves the case number shown for one medium with blocking MongoDB calls;
		/// GetPrimaryCase does the same for a collection with batched queries. Only item and case
		/// media with a positive EntityId are touched; all others keep their current PrimaryCase.
		/// </summary>
		public void SetPrimaryCase(Medium medium, long organizationId)
		{
			if (medium.MediaType == MediaUploadType.Item && medium.EntityId > 0)
			{
				// Cleared first, so the value stays empty when the item or its primary case is not
				// found.
				medium.PrimaryCase = String.Empty;
				var itemFilter = Builders<BsonDocument>.Filter.Eq("_id", medium.EntityId) &
							Builders<BsonDocument>.Filter.Eq("CreatingOrgId", organizationId);
				var foundItemInOrg = _mongoFactory
					.GetCollection<BsonDocument>("items")
					.Find(itemFilter)
					.SingleOrDefault();

				if (foundItemInOrg != null)
				{
					// GetValue and AsInt64 throw when PrimaryCaseId is absent or not a 64-bit
					// integer, so such an item document makes the whole call throw.
					var primaryCaseId = foundItemInOrg.GetValue("PrimaryCaseId").AsInt64;

					// The case is looked up by id alone; only the item was checked against the
					// organization.
					itemFilter = Builders<BsonDocument>.Filter.Eq("_id", primaryCaseId);

					var primaryCase = _mongoFactory
							.GetCollection<BsonDocument>("cases")
							.Find(itemFilter)
							.SingleOrDefault();

					if (primaryCase != null)
					{
						medium.PrimaryCase = primaryCase.GetValue("CaseNumber").AsString;
					}
				}
			}
			else if (medium.MediaType == MediaUploadType.Case && medium.EntityId > 0)
			{
				medium.PrimaryCase = String.Empty;
				// Case media link straight to a case, which must carry the given OrganizationId
				// (items use CreatingOrgId instead).
				var caseFilter = Builders<BsonDocument>.Filter.Eq("_id", medium.EntityId)
					& Builders<BsonDocument>.Filter.Eq("OrganizationId", organizationId);

				var foundCase = _mongoFactory
					.GetCollection<BsonDocument>("cases")
					.Find(caseFilter)
					.SingleOrDefault();

				if (foundCase != null)
				{
					medium.PrimaryCase = foundCase.GetValue("CaseNumber").AsString;
				}
			}
		}

		/// <summary>
		/// Returns the caller's count unchanged unless media are restricted to their uploader; then
		/// it counts this user's uploads for the entity id across every media type, since no type
		/// filter is applied.
		/// </summary>
		public int GetMediaCount(long entityId, bool restrictMediaToOwner, int currentMediaCount, long userId)
		{
			if (!restrictMediaToOwner)
				return currentMediaCount;

			using TrackerContext db = _dbFactory();

			return db.Media.Count(i => i.EntityId == entityId && i.UploadUserId == userId);
		}

		/// <summary>
		/// Maps the upload type to a translation key and translates it for the organization; types
		/// without a key return an empty string without calling the translation service.
		/// </summary>
		public string GetMediaTypeName(MediaUploadType mediaUploadType, long orgId)
		{
			var translationNames = mediaUploadType switch
			{
				MediaUploadType.Case => "GENERAL.CASE",
				MediaUploadType.Item => "GENERAL.ITEM",
				MediaUploadType.Person => "GENERAL.PERSON",
				MediaUploadType.Unassigned => "MEDIA.UNASSIGNED",
				MediaUploadType.Task => "TASK.TASK",
				MediaUploadType.CheckIn => "GENERAL.CHECKIN",
				MediaUploadType.CheckOut => "GENERAL.CHECKOUT",
				MediaUploadType.Transfer => "GENERAL.TRANSFER",
				MediaUploadType.Move => "GENERAL.MOVE",
				MediaUploadType.Disposal => "GENERAL.DISPOSAL",
				_ => string.Empty,
			};
			return string.IsNullOrWhiteSpace(translationNames) ? string.Empty : _translationsHelperBase.TranslateHeadings(new List<string> { translationNames }, orgId);
		}

		/// <summary>
		/// Renders two-level JSON metadata as HTML: each top-level property becomes a &lt;ul&gt;
		/// headed by its name and each of its child properties an &lt;li&gt; of name and value, all
		/// HTML-encoded. For example {"Camera":{"Model":"X1"}} gives &lt;ul&gt;Camera&lt;li
		/// ...&gt;Model:&amp;nbsp;X1&lt;/li&gt;&lt;/ul&gt;. A section whose value is not an object
		/// has no child properties and renders as a bare heading; null or empty input is returned
		/// as is.
		/// </summary>
		public string ConvertMetadataToHtmlList(string jsonString)
		{
			// Any parse error returns the input HTML-encoded, so non-JSON metadata is shown as
			// plain text.
			try
			{
				if (!string.IsNullOrEmpty(jsonString))
				{
					var str = new StringBuilder();
					var metadata = JObject.Parse(jsonString);
					foreach (var section in metadata.Children<JProperty>())
					{
						str.Append($"<ul>{WebUtility.HtmlEncode(section.Name)}");
						foreach (var item in section.Value.Children<JProperty>())
						{
							str.Append($"<li style=\"width:400px;\">{WebUtility.HtmlEncode(item.Name)}:&nbsp;{WebUtility.HtmlEncode(item.Value?.ToString())}</li>");
						}
						str.Append("</ul>");
					}
					return str.ToString();
				}
			}
			catch (Exception)
			{
				return WebUtility.HtmlEncode(jsonString);
			}
			return jsonString;
		}

		/// <summary>
		/// Asks the storage helper for thumbnail and temporary URLs through ref locals and copies
		/// them onto the medium. Skipped for unsaved media, for media on an on-premise server that
		/// handles uploads (SetMediumDetails fetches those through GetOpfsMediaThumbnail) and for
		/// media without a thumbnail name.
		/// </summary>
		public void SetThumbnailUrl(Medium medium)
		{
			if (medium.Id == 0
				|| (medium.OnPremiseServer != null && medium.OnPremiseServer.HandlesUploads)
				|| string.IsNullOrWhiteSpace(medium.ThumbnailName))
				return;

			var tempUrlExpires = default(DateTimeOffset);
			string videoThumbnailUrl = "", tempUrl = "";

			_mediaStorageFileHelper.SetThumbnailUrl(medium.ThumbnailName, medium.OldName, medium.Name, ref tempUrlExpires,
				medium.IsVideo, ref videoThumbnailUrl, ref tempUrl);

			medium.TempUrlExpires = tempUrlExpires;
			medium.VideoThumbnailUrl = videoThumbnailUrl;
			medium.TempUrl = tempUrl;
			// Set only once URLs were produced; an early return leaves the flag as the caller set
			// it.
			medium.HasThumbnailAccess = true;
		}

		/// <summary>
		/// Loads every medium of this type for the entity regardless of folder, with on-premise
		/// server and category included, honouring the owner restriction.
		/// </summary>
		public async Task<List<Medium>> GetMediaIgnoreFolders(MediaUploadType mediaType, long entityId, long userId, bool restrictToOwner)
		{
			using TrackerContext db = _dbFactory();

			var query = GetMediaIgnoreFoldersQuery(db, mediaType, entityId, userId, restrictToOwner);

			return await query.ToListAsync();
		}

		/// <summary>
		/// Fetches the thumbnail from the medium's on-premise server and stores it in TempUrl as a
		/// PNG data URL. Cloud media are left alone, and a missing thumbnail name clears TempUrl
		/// without any request.
		/// </summary>
		public async Task GetOpfsMediaThumbnail(Medium medium)
		{
			if (medium.OnPremiseServer == null)
				return;
			if (string.IsNullOrWhiteSpace(medium.ThumbnailName))
			{
				medium.TempUrl = "";
				return;
			}

			try
			{
				using (HttpClient client = new HttpClient())
				{
					// The server Url is joined directly to the path, so it needs a trailing slash;
					// the trailing slash here makes the relative request path append to this base
					// rather than replace its last segment.
					client.BaseAddress = new Uri(medium.OnPremiseServer.Url + "api/downloadfile/");
					var response = await client.GetAsync("getImageBytes/" + medium.OnPremiseServer.AuthString + "/" + medium.ThumbnailName);
					// A non-success status leaves TempUrl unchanged; only exceptions fall back to
					// the default image.
					if (response.IsSuccessStatusCode)
					{
						var image = await response.Content.ReadAsStringAsync();
						// Drops the first and last character of the body, so a quoted string such
						// as "abc" becomes abc before the data-URL prefix is added; a body shorter
						// than two characters throws and lands in the catch.
						image = image.Substring(1, image.Length - 2);
						medium.TempUrl = "data:image/png;base64," + image;
					}
				}
			}
			catch (Exception)
			{
				// Any failure, such as a connection error or an invalid server Url, falls back to
				// the storage helper's default image for the file.
				medium.TempUrl = _mediaStorageFileHelper.GetDefaultImageUrl(medium.OldName, medium.Name, medium.Active);
			}

		}

		/// <summary>
		/// Fills the display fields of one medium in order: location, thumbnail access, type name,
		/// update lock and owning item organization, then thumbnail URLs when access is granted.
		/// Access holds when the user has general thumbnail access or, with owner restriction on,
		/// uploaded this medium.
		/// </summary>
		public async Task SetMediumDetails(Medium medium, bool hasThumbnailAccess, bool restrictThumbnailByOwner, long userId, long orgId, long? languageTemplateId)
		{
			SetMediaLocation(medium, languageTemplateId);

			medium.HasThumbnailAccess = hasThumbnailAccess || (restrictThumbnailByOwner && medium.UploadUserId == userId);

			medium.MediaTypeName = GetMediaTypeName(medium.MediaType, medium.OrganizationId);

			// For a shared item the lock follows IsItemReturned; without one the medium is locked
			// when its organization differs from orgId.
			medium.IsForbiddenToUpdate = medium.SharedItem?.IsItemReturned ?? medium.OrganizationId != orgId;

			// Zero when the medium has no shared item.
			medium.EntityOrganizationId = medium.SharedItem?.ItemCreatingOrgId ?? 0;
			if (medium.HasThumbnailAccess)
			{
				SetThumbnailUrl(medium);
				// On-premise media then get their thumbnail from the server, which overwrites any
				// TempUrl set just before.
				if (medium.OnPremiseServer != null)
				{
					await GetOpfsMediaThumbnail(medium);
				}
			}
		}

		/// <summary>
		/// Batch form of SetPrimaryCase: one items query and one cases query for all item media,
		/// one cases query for all case media, then in-memory matching by id. Matching media start
		/// with an empty PrimaryCase, so any that cannot be resolved stay empty.
		/// </summary>
		public async Task GetPrimaryCase(ICollection<Medium> mediumCollection, long organizationId)
		{
			var mediumCollectionForItemType = mediumCollection.Where(medium => medium.MediaType == MediaUploadType.Item && medium.EntityId > 0).ToList();
			var mediumCollectionCaseType = mediumCollection.Where(medium => medium.MediaType == MediaUploadType.Case && medium.EntityId > 0).ToList();

			if (mediumCollectionForItemType != null && mediumCollectionForItemType.Any())
			{
				foreach (var media in mediumCollectionForItemType)
				{
					media.PrimaryCase = String.Empty;
				}
				var ids = mediumCollectionForItemType.Select(medium => medium.EntityId).ToList();
				// Construct the filter to query MongoDB
				FilterDefinition<BsonDocument> filter = Builders<BsonDocument>
				   .Filter.In("_id", ids) &
						Builders<BsonDocument>.Filter.Eq("CreatingOrgId", organizationId);

				// query Items collection to determine whether all media entityIds exist or not
				var items = await _mongoFactory
					.GetCollection<BsonDocument>("items")
					.Find(filter)
					.ToListAsync();

				if (items != null && items.Any())
				{
					// The primary cases are then fetched by id alone, without an organization
					// filter.
					var caseIds = items.Select(item => item.GetValue("PrimaryCaseId").AsInt64).ToList();
					filter = Builders<BsonDocument>.Filter.In("_id", caseIds);

					var primaryCases = await _mongoFactory
							.GetCollection<BsonDocument>("cases")
							.Find(filter)
							.ToListAsync();

					if (primaryCases != null && primaryCases.Any())
					{
						foreach (var media in mediumCollectionForItemType)
						{
							// Each medium is matched by a linear search over the fetched
							// documents, so the work grows with media count times documents
							// fetched.
							var item = items.FirstOrDefault(i => i.GetValue("_id").AsInt64 == media.EntityId);
							if (item != null)
							{
								var primaryCaseId = item.GetValue("PrimaryCaseId").AsInt64;
								var primaryCase = primaryCases.FirstOrDefault(c => c.GetValue("_id").AsInt64 == primaryCaseId);
								if (primaryCase != null)
								{
									media.PrimaryCase = primaryCase.GetValue("CaseNumber").AsString;
								}
							}
						}
					}
				}
			}
			if (mediumCollectionCaseType != null && mediumCollectionCaseType.Any())
			{
				foreach (var media in mediumCollectionCaseType)
				{
					media.PrimaryCase = String.Empty;
				}
				var ids = mediumCollectionCaseType.Select(medium => medium.EntityId).ToList();
				// Case media require the case's OrganizationId to match, as in SetPrimaryCase.
				FilterDefinition<BsonDocument> filter = Builders<BsonDocument>
				  .Filter.In("_id", ids)
				& Builders<BsonDocument>.Filter.Eq("OrganizationId", organizationId);

				var foundCases = await _mongoFactory
					.GetCollection<BsonDocument>("cases")
					.Find(filter)
					.ToListAsync();

				if (foundCases != null && foundCases.Any())
				{
					foreach (var media in mediumCollectionCaseType)
					{
						var foundCase = foundCases.FirstOrDefault(i => i.GetValue("_id").AsInt64 == media.EntityId);
						if (foundCase != null)
						{
							media.PrimaryCase = foundCase.GetValue("CaseNumber").AsString;
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the HTML for an email listing where each medium is attached: separate &lt;ul&gt;
		/// blocks for cases, items, tasks, people, then check-outs, check-ins, transfers, moves and
		/// disposals, each entry ending with the medium's original name. Only media with a positive
		/// EntityId are listed, and all document and file text is HTML-encoded.
		/// </summary>
		public async Task<string> GetMediaTypeAssociationForEmail(ICollection<Medium> mediumCollection, long organizationId)
		{
			var mediaTypeAssociation = new StringBuilder();
			var taskMedia = mediumCollection.Where(medium => medium.MediaType == MediaUploadType.Task && medium.EntityId > 0).ToList();
			var personMedia = mediumCollection.Where(medium => medium.MediaType == MediaUploadType.Person && medium.EntityId > 0).ToList();
			var caseMedia = mediumCollection.Where(medium => medium.MediaType == MediaUploadType.Case && medium.EntityId > 0).ToList();
			var itemMedia = mediumCollection.Where(medium => medium.MediaType == MediaUploadType.Item && medium.EntityId > 0).ToList();
			var transactionMedia = mediumCollection.Where(medium => (medium.MediaType == MediaUploadType.CheckIn
				|| medium.MediaType == MediaUploadType.CheckOut || medium.MediaType == MediaUploadType.Disposal
				|| medium.MediaType == MediaUploadType.Transfer || medium.MediaType == MediaUploadType.Move) && medium.EntityId > 0).ToList();

			if (caseMedia.Any())
			{
				var ids = caseMedia.Select(medium => medium.EntityId).ToList();
				FilterDefinition<BsonDocument> filter = Builders<BsonDocument>
				  .Filter.In("_id", ids) &
						Builders<BsonDocument>.Filter.Eq("OrganizationId", organizationId);

				var cases = await _mongoFactory
								.GetCollection<BsonDocument>("cases")
								.Find(filter)
								.ToListAsync();

				// The case heading is written only when at least one case is found.
				if (cases != null && cases.Any())
				{
					mediaTypeAssociation.Append("<ul><li><b>Case#</b></li>");
					foreach (var media in caseMedia)
					{
						var caseDoc = cases.FirstOrDefault(i => i.GetValue("_id").AsInt64 == media.EntityId);
						if (caseDoc != null)
						{
							mediaTypeAssociation.Append($"<li>{WebUtility.HtmlEncode(caseDoc.GetValue("CaseNumber").AsString)} - {WebUtility.HtmlEncode(media.OldName)} </li>");
						}
					}
					mediaTypeAssociation.Append("</ul>");
				}
			}

			if (itemMedia.Any())
			{
				var ids = itemMedia.Select(medium => medium.EntityId).ToList();
				if (ids.Count > 0)
				{
					// Unlike the case block, the item heading and closing tag are written whenever
					// item media exist, so the block can be a heading with no entries when nothing
					// resolves.
					mediaTypeAssociation.Append("<ul><li><b>Item</b></li>");
					FilterDefinition<BsonDocument> filter = Builders<BsonDocument>
					  .Filter.In("_id", ids) &
							Builders<BsonDocument>.Filter.Eq("CreatingOrgId", organizationId);

					var items = await _mongoFactory
									.GetCollection<BsonDocument>("items")
									.Find(filter)
									.ToListAsync();

					if (items != null && items.Any())
					{
						var caseIds = items.Select(item => item.GetValue("PrimaryCaseId").AsInt64).ToList();
						filter = Builders<BsonDocument>
						  .Filter.In("_id", caseIds);

						var primaryCases = await _mongoFactory
									.GetCollection<BsonDocument>("cases")
									.Find(filter)
									.ToListAsync();

						if (primaryCases != null && primaryCases.Any())
						{
							foreach (var media in itemMedia)
							{
								var item = items.FirstOrDefault(i => i.GetValue("_id").AsInt64 == media.EntityId);
								if (item != null)
								{
									var primaryCaseId = item.GetValue("PrimaryCaseId").AsInt64;
									var primaryCase = primaryCases.FirstOrDefault(c => c.GetValue("_id").AsInt64 == primaryCaseId);
									if (primaryCase != null)
									{
										var caseNumber = primaryCase.GetValue("CaseNumber").AsString;
										// The Item# part uses the ToNestedSection form of
										// SequentialCaseId and is empty when that gives null.
										var sequentialCaseIdNested = item.GetValue("SequentialCaseId")?.ToNestedSection();
										var organizationNumber = item.GetValue("SequentialOrgId").AsInt64;
										var sequentialCaseId = sequentialCaseIdNested?.ToString() ?? string.Empty;
										// An entry reads as Case# <case number>, Org#
										// <SequentialOrgId> ,Item# <sequential id> - <original
										// file name>.
										mediaTypeAssociation.Append($"<li>Case# {WebUtility.HtmlEncode(caseNumber)}, Org# {organizationNumber} ,Item# {WebUtility.HtmlEncode(sequentialCaseId)} - {WebUtility.HtmlEncode(media.OldName)} </li>");
									}
								}
							}
						}
					}
					mediaTypeAssociation.Append("</ul>");
				}
			}

			if (taskMedia.Any())
			{
				using TrackerContext db = _dbFactory();
				// One task query runs per task medium; a medium linked to several tasks gets one
				// entry per non-empty task number, and the heading is written even if no entry
				// follows.
				mediaTypeAssociation.Append("<ul><li><b>Task#</b></li>");

				foreach (var media in taskMedia)
				{
					// This also clears PrimaryCase on the caller's task media objects.
					media.PrimaryCase = string.Empty;

					var taskNumbers = await (from nt in db.NoteTasks
											 join t in db.Tsks on nt.TskId equals t.Id
											 where nt.EntityId == media.EntityId
											 select new { TaskNumber = t.TaskNumber }).Select(k => k.TaskNumber)
													.ToListAsync();

					if (taskNumbers.Any())
					{
						foreach (var taskNumber in taskNumbers)
						{
							if (!string.IsNullOrEmpty(taskNumber))
							{
								mediaTypeAssociation.Append($"<li>{WebUtility.HtmlEncode(taskNumber)} - {WebUtility.HtmlEncode(media.OldName)} </li>");
							}
						}
					}

				}

				mediaTypeAssociation.Append("</ul>");
			}

			if (personMedia.Any())
			{
				var ids = personMedia.Select(medium => medium.EntityId).ToList();
				FilterDefinition<BsonDocument> filter = Builders<BsonDocument>
				  .Filter.In("_id", ids) &
						Builders<BsonDocument>.Filter.Eq("OrganizationId", organizationId);

				var persons = await _mongoFactory
								.GetCollection<BsonDocument>("people")
								.Find(filter)
								.ToListAsync();

				if (persons != null && persons.Any())
				{
					// GetPersonCaseNumber runs a database query and a MongoDB query per person
					// medium, before the person match is checked.
					mediaTypeAssociation.Append("<ul><li><b>Person</b></li>");
					foreach (var media in personMedia)
					{
						var casePerson = await GetPersonCaseNumber(organizationId, media.EntityId);
						var person = persons.FirstOrDefault(i => i.GetValue("_id").AsInt64 == media.EntityId);
						if (person != null)
						{
							// The Case# prefix is left out when the person has no case in this
							// organization; several cases appear comma-separated.
							var caseText = string.IsNullOrEmpty(casePerson) ? string.Empty : $"Case# {WebUtility.HtmlEncode(casePerson)}, ";
							var personText = WebUtility.HtmlEncode(person.GetValue("Name").AsString);
							mediaTypeAssociation.Append($"<li>{caseText}{personText} - {WebUtility.HtmlEncode(media.OldName)} </li>");
						}
					}
					mediaTypeAssociation.Append("</ul>");
				}
			}

			if (transactionMedia.Any())
			{
				using TrackerContext db = _dbFactory();

				//Check OUT TRANSACTION
				var transactionMediaCheckOut = transactionMedia.Where(k => k.MediaType == MediaUploadType.CheckOut).ToList();
				// All five transaction blocks share one context and follow the same shape, each
				// writing its heading only when media of that type exist.
				if (transactionMediaCheckOut.Any())
				{
					mediaTypeAssociation.Append("<ul><li><b>Item Check Out Transaction</b></li>");
					foreach (var checkOut in transactionMediaCheckOut)
					{
						// The medium's EntityId is the transaction id; joining its rows to ItemIds
						// maps each to the Item_Id used as _id in the items collection.
						var checkOutItems = await (from co in db.CheckOutItems
												   join it in db.ItemIds on co.ItemId equals it.Id
												   where co.CheckOutId == checkOut.EntityId
												   select new { Item_Id = it.Item_Id, CheckOutId = co.CheckOutId }).Select(k => k.Item_Id).ToListAsync();

						// Appends one entry per item of this transaction that resolves to a case,
						// under this type's heading.
						await GetAssociatedTransactionsForEmail(organizationId, mediaTypeAssociation, checkOut, checkOutItems);
					}
					mediaTypeAssociation.Append("</ul>");
				}

				//Check IN TRANSACTION
				var transactionMediaCheckIn = transactionMedia.Where(k => k.MediaType == MediaUploadType.CheckIn).ToList();
				if (transactionMediaCheckIn.Any())
				{
					mediaTypeAssociation.Append("<ul><li><b>Item Check In Transaction</b></li>");
					foreach (var checkIn in transactionMediaCheckIn)
					{
						var checkInItems = await (from ci in db.CheckInItems
												  join it in db.ItemIds on ci.ItemId equals it.Id
												  where ci.CheckInId == checkIn.EntityId
												  select new { Item_Id = it.Item_Id, CheckInId = ci.CheckInId }).Select(k => k.Item_Id).ToListAsync();

						await GetAssociatedTransactionsForEmail(organizationId, mediaTypeAssociation, checkIn, checkInItems);
					}
					mediaTypeAssociation.Append("</ul>");
				}

				//Transfer TRANSACTION
				var transactionMediaTransfer = transactionMedia.Where(k => k.MediaType == MediaUploadType.Transfer).ToList();
				if (transactionMediaTransfer.Any())
				{
					mediaTypeAssociation.Append("<ul><li><b>Item Transfer Transaction</b></li>");
					foreach (var transfer in transactionMediaTransfer)
					{
						var transferItems = await (from ti in db.TransferItems
												   join it in db.ItemIds on ti.ItemId equals it.Id
												   where ti.TransferId == transfer.EntityId
												   select new { Item_Id = it.Item_Id, TransferId = ti.TransferId }).Select(k => k.Item_Id).ToListAsync();

						await GetAssociatedTransactionsForEmail(organizationId, mediaTypeAssociation, transfer, transferItems);
					}
					mediaTypeAssociation.Append("</ul>");
				}

				//Move TRANSACTION
				var transactionMediaMove = transactionMedia.Where(k => k.MediaType == MediaUploadType.Move).ToList();
				if (transactionMediaMove.Any())
				{
					mediaTypeAssociation.Append("<ul><li><b>Item Move Transaction</b></li>");
					foreach (var move in transactionMediaMove)
					{
						var moveItems = await (from mi in db.MoveItems
											   join it in db.ItemIds on mi.ItemId equals it.Id
											   where mi.MoveId == move.EntityId
											   select new { Item_Id = it.Item_Id, MoveId = mi.MoveId }).Select(k => k.Item_Id).ToListAsync();

						await GetAssociatedTransactionsForEmail(organizationId, mediaTypeAssociation, move, moveItems);
					}
					mediaTypeAssociation.Append("</ul>");
				}

				//Disposal TRANSACTION
				var transactionMediaDisposal = transactionMedia.Where(k => k.MediaType == MediaUploadType.Disposal).ToList();
				if (transactionMediaDisposal.Any())
				{
					mediaTypeAssociation.Append("<ul><li><b>Item Disposal Transaction</b></li>");
					foreach (var disposal in transactionMediaDisposal)
					{
						var disposalItems = await (from di in db.DisposalItems
												   join it in db.ItemIds on di.ItemId equals it.Id
												   where di.DisposalId == disposal.EntityId
												   select new { Item_Id = it.Item_Id, DisposalId = di.DisposalId }).Select(k => k.Item_Id).ToListAsync();

						await GetAssociatedTransactionsForEmail(organizationId, mediaTypeAssociation, disposal, disposalItems);
					}
					mediaTypeAssociation.Append("</ul>");
				}
			}
			// Empty when no medium falls into any block.
			return mediaTypeAssociation.ToString();
		}

		/// <summary>
		/// Returns the numbers of all cases in this organization the person is linked to, joined as
		/// in "C-1, C-2"; empty when the person has no links or none match.
		/// </summary>
		private async Task<string> GetPersonCaseNumber(long organizationId, long entityId)
		{
			using TrackerContext db = _dbFactory();
			var caseIds = await (from k in db.CasePersons
								 where k.PersonId == entityId
								 select k.CaseId).ToListAsync();
			if (caseIds.Any())
			{
				FilterDefinition<BsonDocument> caseFilter = Builders<BsonDocument>
								.Filter.In("_id", caseIds) &
								Builders<BsonDocument>.Filter.Eq("OrganizationId", organizationId);

				var foundCases = await _mongoFactory
									.GetCollection<BsonDocument>("cases")
									.Find(caseFilter)
									.ToListAsync();

				if (foundCases.Any())
				{
					var caseNumbers = foundCases.Select(k => k.GetValue("CaseNumber").AsString).ToList();
					return String.Join(", ", caseNumbers);
				}
			}
			return "";
		}
		/// <summary>
		/// Appends one &lt;li&gt; per given item id whose item was created by the organization and
		/// whose primary case exists, labelled with the medium's original name. Every transaction
		/// type passes through here, not only check-outs.
		/// </summary>
		private async Task GetAssociatedTransactionsForEmail(long organizationId, StringBuilder mediaTypeAssociation, Medium checkOut, List<long> checkOutItems)
		{
			FilterDefinition<BsonDocument> filter = Builders<BsonDocument>
				  .Filter.In("_id", checkOutItems) &
						Builders<BsonDocument>.Filter.Eq("CreatingOrgId", organizationId);

			var items = await _mongoFactory
							.GetCollection<BsonDocument>("items")
							.Find(filter)
							.ToListAsync();

			if (items != null && items.Any())
			{
				var caseIds = items.Select(item => item.GetValue("PrimaryCaseId").AsInt64).ToList();
				filter = Builders<BsonDocument>
							.Filter.In("_id", caseIds);

				var primaryCases = await _mongoFactory
							.GetCollection<BsonDocument>("cases")
							.Find(filter)
							.ToListAsync();

				if (primaryCases != null && primaryCases.Any())
				{
					// Walking the id list keeps the transaction's row order, and a repeated item
					// id produces a repeated entry.
					foreach (var itemId in checkOutItems)
					{
						var item = items.FirstOrDefault(i => i.GetValue("_id").AsInt64 == itemId);
						if (item != null)
						{
							var primaryCaseId = item.GetValue("PrimaryCaseId").AsInt64;
							var primaryCase = primaryCases.FirstOrDefault(c => c.GetValue("_id").AsInt64 == primaryCaseId);
							if (primaryCase != null)
							{
								var caseNumber = primaryCase.GetValue("CaseNumber").AsString;
								var sequentialCaseIdNested = item.GetValue("SequentialCaseId")?.ToNestedSection();
								var organizationNumber = item.GetValue("SequentialOrgId").AsInt64;
								var sequentialCaseId = sequentialCaseIdNested?.ToString() ?? string.Empty;
								mediaTypeAssociation.Append($"<li>Case# {WebUtility.HtmlEncode(caseNumber)}, Org# {organizationNumber} ,Item# {WebUtility.HtmlEncode(sequentialCaseId)} - {WebUtility.HtmlEncode(checkOut.OldName)} </li>");
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates an active root folder for the organization and office and returns its id. Case,
		/// item and person folders get the type as a name suffix, such as "Root Folder Case"; every
		/// other type is named "Root Folder".
		/// </summary>
		public async Task<long> CreateRootMediaFolder(MediaUploadType mediaType, long orgId, long officeId)
		{
			using TrackerContext db = _dbFactory();
			var nameSuffix = string.Empty;
			if ((mediaType == MediaUploadType.Case) || (mediaType == MediaUploadType.Item) || mediaType == MediaUploadType.Person)
			{
				nameSuffix = " " + mediaType.ToString();
			}
			MediaFolder newFolder = new MediaFolder
			{
				Name = "Root Folder" + nameSuffix,
				OrganizationId = orgId,
				OfficeId = officeId,
				Active = true,
			};
			db.MediaFolders.Add(newFolder);
			// Saved first so the generated Id exists before the tree row refers to it.
			await db.SaveChangesAsync();

			// The level-0 row links the folder to itself; GetAllSubFolders excludes it through
			// Level > 0.
			db.MediaFoldersTree.Add(new MediaFoldersTree
			{
				AncestorId = newFolder.Id,
				DescedantId = newFolder.Id,
				Level = 0,
			});
			await db.SaveChangesAsync();

			return newFolder.Id;
		}

		/// <summary>
		/// Base query for one entity's media of one type, with server and category included and
		/// optionally limited to the uploader; both enum sides are compared as int.
		/// </summary>
		private IQueryable<Medium> GetMediaIgnoreFoldersQuery(TrackerContext db, MediaUploadType mediaType, long entityId,
			   long userId, bool restrictToOwner)
		{
			var query = db.Media
				.Include(x => x.OnPremiseServer)
				.Include(x => x.MediaCategory)
				.Where(m => (int)m.MediaType == (int)mediaType
					&& m.EntityId == entityId);

			if (restrictToOwner)
			{
				query = query.Where(i => i.UploadUserId == userId);
			}

			return query;
		}

		/// <summary>
		/// Adds the shared item and a folder filter to the base query, so GetMedia and the count
		/// overload agree on the set.
		/// </summary>
		private IQueryable<Medium> GetMediaQuery(TrackerContext db, MediaUploadType mediaType, long entityId, long folderId,
			long rootFolderId, long userId, bool restrictToOwner)
		{
			var query = GetMediaIgnoreFoldersQuery(db, mediaType, entityId, userId, restrictToOwner);

			query = query.Include(x => x.SharedItem);

			// The root folder also shows unfiled media: with rootFolderId 5 and folderId 5, media
			// in folder 5 plus those with a folder id of 0 or null are returned. Any other
			// positive folderId returns only that folder, and 0 or less returns only unfiled
			// media.
			if (folderId == rootFolderId)
			{
				query = query.Where(m => m.MediaFolderId.Value == folderId
				|| m.MediaFolderId.Value == 0 || !m.MediaFolderId.HasValue);
			}

			else if (folderId > 0)
				query = query.Where(m => m.MediaFolderId.Value == folderId);
			else
				query = query.Where(m => m.MediaFolderId.Value == 0 || !m.MediaFolderId.HasValue);

			return query;
		}

		/// <summary>
		/// Returns the item document for item media when the medium's organization either created
		/// or has custody of the item; other media types and unmatched ids return null.
		/// </summary>
		public async Task<BsonDocument> GetMediumItem(Medium medium)
		{
			if (medium.MediaType == MediaUploadType.Item)
			{
				var itemsCollection = _mongoFactory.GetCollection<BsonDocument>("items");

				var filter = Builders<BsonDocument>.Filter.Eq("_id",
					medium.EntityId)
					& (Builders<BsonDocument>.Filter.Eq("CreatingOrgId", medium.OrganizationId)
					| Builders<BsonDocument>.Filter.Eq("CustodyOrgId", medium.OrganizationId));

				// query Items collection to determine whether entityId exists or not
				return await itemsCollection
					.Find(filter)
					.SingleOrDefaultAsync();
			}

			return null;
		}

		/// <summary>
		/// Loads media for one entity and folder, then fills each record's details in result order,
		/// awaiting one before the next.
		/// </summary>
		public async Task<List<Medium>> GetMedia(MediaUploadType mediaType, long entityId, long folderId,
			long rootFolderId, long userId, long orgId,
			bool hasThumbnailAccess, bool restrictThumbnailToOwner, bool restrictToOwner, bool hasAdminAccess, long? languageTemplateId)
		{
			using TrackerContext db = _dbFactory();
			var results = await GetMediaQuery(db, mediaType, entityId, folderId, rootFolderId, userId, restrictToOwner).ToListAsync();
			if (results.Any())
			{
				var officeIdsWithAccess = _permissionsHelper.GetOfficeIdsAccessible(userId, ModelType.Media, AccessType.Get, hasAdminAccess, results[0]?.OrganizationId ?? 0, true, true);
				foreach (var medium in results)
				{
					await SetMediumDetails(medium, hasThumbnailAccess, restrictThumbnailToOwner, userId, orgId, languageTemplateId);

				}
			}
			return results;
		}

		/// <summary>
		/// Counts the same set GetMedia would load for these arguments, through the same query
		/// builder.
		/// </summary>
		public async Task<long> GetMediaCount(MediaUploadType mediaType, long entityId, long folderId, long rootFolderId,
			long userId, bool restrictToOwner)
		{
			using TrackerContext db = _dbFactory();
			return await GetMediaQuery(db, mediaType, entityId, folderId, rootFolderId, userId, restrictToOwner).CountAsync();
		}

		/// <summary>
		/// Counts media filed in any of the given folders, optionally only this user's uploads;
		/// unfiled media are never counted and an empty list gives 0.
		/// </summary>
		public async Task<int> CountFoldersMedia(List<long> folderIds, bool restrictMediaToOwner, long userId)
		{
			using TrackerContext db = _dbFactory();

			var query = db.Media as IQueryable<Medium>;
			if (restrictMediaToOwner)
				query = query.Where(i => i.UploadUserId == userId);

			return await query.CountAsync(m => m.MediaFolderId.HasValue && folderIds.Contains(m.MediaFolderId.Value));
		}

		/// <summary>
		/// Returns distinct ids of the case's items in this organization that have at least one
		/// item medium; grouping by EntityId removes repeats when an item has several media.
		/// </summary>
		public async Task<List<long>> GetCaseItemIdsWithMedia(long caseId, long organizationId)
		{
			using TrackerContext db = _dbFactory();
			List<long> results = await
				(from m in db.Media
				 join ci in db.CaseItems on m.EntityId equals ci.ItemId
				 where m.OrganizationId == organizationId
				 && m.MediaType == MediaUploadType.Item
				 && ci.CaseId == caseId 
				 && ci.OrganizationId == organizationId
				 group m by m.EntityId into g
				 select g.Key).ToListAsync();
			return results;
		}

		/// <summary>
		/// Same as the overload above but with no organization filter on media or case links.
		/// </summary>
		public async Task<List<long>> GetCaseItemIdsWithMedia(long caseId)
		{
			using TrackerContext db = _dbFactory();
			List<long> results = await
				(from m in db.Media
				 join ci in db.CaseItems on m.EntityId equals ci.ItemId
				 where m.MediaType == MediaUploadType.Item
				 && ci.CaseId == caseId
				 group m by m.EntityId into g
				 select g.Key).ToListAsync();
			return results;
		}

		/// <summary>
		/// Reads the cached MediaAmount from an entity document; with owner restriction it instead
		/// counts, among the ids in the document's Media array, those this user uploaded. A zero
		/// amount skips the query.
		/// </summary>
		public async Task<int> GetMediaCount(BsonDocument doc, bool restrictMediaToOwner, long userId)
		{
			var mediaAmount = doc.GetValue("MediaAmount").AsInt32;

			if (restrictMediaToOwner && mediaAmount > 0)
			{
				var media = doc.GetValue("Media").AsBsonArray.Select(i => i.AsInt64).ToArray();
				using TrackerContext db = _dbFactory();
				return await db.Media.CountAsync(i => i.UploadUserId == userId && media.Contains(i.Id));
			}

			return mediaAmount;
		}

		/// <summary>
		/// Returns all active descendants at any depth below the folder, sorted by name; the
		/// folder's own level-0 row is excluded.
		/// </summary>
		public async Task<List<MediaFolder>> GetAllSubFolders(long parentFolderId)
		{
			using TrackerContext db = _dbFactory();
			return await db.MediaFolders.Join(db.MediaFoldersTree, mf => mf.Id, t => t.DescedantId, (mf, t) => new { mf = mf, t = t })
				.Where(i => i.t.AncestorId == parentFolderId && i.t.Level > 0 && i.mf.Active)
				.OrderBy(i => i.mf.Name)
				.Select(i => i.mf).ToListAsync();
		}

		/// <summary>
		/// Builds a flat list of all folders below the root with media counts and each folder's
		/// direct parent, taken from its level-1 tree row.
		/// </summary>
		public async Task<List<MediaFoldersTreeView>> GetMediaCountForMediaFolders(long rootFolderId,
			bool restrictMediaByOwner, long userId, long entityId)
		{
			var allSubFolders = await GetAllSubFolders(rootFolderId);
			var folders = new List<MediaFoldersTreeView>();

			using TrackerContext db = _dbFactory();
			var mediaFolderIds = allSubFolders.Select(i => i.Id).ToList();
			var allSubFolderTreeRelation = await db.MediaFoldersTree.Where(t => t.Level == 1 && mediaFolderIds.Contains(t.DescedantId))
				.Select(t => new { ParentId = t.AncestorId, ChildId = t.DescedantId }).ToListAsync();

			foreach (var subFolder in allSubFolders)
			{
				// One count query per folder, run in turn on the shared context.
				var folder = await SetMediaCountForMediaFolder(db, subFolder, restrictMediaByOwner, userId, entityId);
				folders.Add(folder);
				// First throws when a folder has no level-1 row; a direct child of the root gets
				// the root id as its parent.
				folder.ParentId = allSubFolderTreeRelation.First(p => p.ChildId == folder.Id).ParentId;
			}
			return folders;
		}

		/// <summary>
		/// Counts media for each given folder with one query each on a shared context, keeping the
		/// input order; ParentId is not set.
		/// </summary>
		public async Task<List<MediaFoldersTreeView>> SetMediaCountForMediaFolders(
			IEnumerable<MediaFolder> query, bool restrictMediaByOwner, long userId, long entityId)
		{
			using TrackerContext db = _dbFactory();
			var mediaFoldersTreeView = new List<MediaFoldersTreeView>();
			foreach (var mf in query)
			{
				mediaFoldersTreeView.Add(await SetMediaCountForMediaFolder(db, mf, restrictMediaByOwner, userId, entityId));
			}
			return mediaFoldersTreeView;
		}

		/// <summary>
		/// Counts media filed in the folder, optionally only this user's uploads, on the caller's
		/// context; the view's ParentId is left for the caller.
		/// </summary>
		public async Task<MediaFoldersTreeView> SetMediaCountForMediaFolder(TrackerContext db, MediaFolder mf, bool restrictMediaByOwner, long userId, long entityId)
		{
			var mediaCountQuery = db.Media.Where(i => i.MediaFolderId == mf.Id);
			if (restrictMediaByOwner)
				mediaCountQuery = mediaCountQuery.Where(i => i.UploadUserId == userId);

			return new MediaFoldersTreeView
			{
				Id = mf.Id,
				Name = mf.Name,
				MediaAmount = await mediaCountQuery.LongCountAsync(),
				EntityId = entityId
			};
		}

		/// <summary>
		/// Deletes the medium's stored file and then its thumbnail by name; the database record is
		/// not changed here.
		/// </summary>
		public async Task PermenantlyDeleteMedia(Medium medium)
		{
			await _mediaStorageFileHelper.DeleteFileAsync(medium.Name);
			await _mediaStorageFileHelper.DeleteFileAsync(medium.ThumbnailName);
		}

	}
}
