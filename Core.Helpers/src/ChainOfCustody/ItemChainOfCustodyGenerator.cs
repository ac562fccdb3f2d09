using Core.Db;
using Core.Db.Models;
using Core.Helpers.Formatting;
using Core.Helpers.Mongo;
using Core.Helpers.Translations;
using Core.Helpers.General;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.ChainOfCustody
{
	public class ItemChainOfCustodyGenerator : IItemChainOfCustodyGenerator
	{
		private readonly Func<TrackerContext> _dbFactory;

		private readonly IUserFormattingHelper _userFormattingHelper;

		private readonly IPersonFormattingHelper _personFormattingHelper;
		
		private readonly IMongoPersonHandler _mongoPersonHandler;

		private readonly ITranslationsHelperBase _translationsHelperBase;

		private readonly IDateTimeHelper _dateTimeHelper;

		private readonly IDateFormattingHelper _dateFormattingHelper;

		private TrackerContext _db;

		public ItemChainOfCustodyGenerator(
			Func<TrackerContext> dbFactory,
			IUserFormattingHelper userFormattingHelper,
			IPersonFormattingHelper personFormattingHelper,
			IMongoPersonHandler mongoPersonHandler,
			ITranslationsHelperBase translationsHelperBase,
			IDateTimeHelper dateTimeHelper,
			IDateFormattingHelper dateFormattingHelper
		)
		{
			_dbFactory = dbFactory;
			_userFormattingHelper = userFormattingHelper;
			_personFormattingHelper = personFormattingHelper;
			_mongoPersonHandler = mongoPersonHandler;
			_translationsHelperBase = translationsHelperBase;
			_dateTimeHelper = dateTimeHelper;
			_dateFormattingHelper = dateFormattingHelper;
		}

		public IQueryable<ChainOfCustodyViewModel> GetChainOfCustody(long itemId)
		{
			return _db.ChainOfCustody
				.FromSqlRaw("EXEC GetChainOfCustody @p0", itemId)
				.AsQueryable();
		}

		public IEnumerable<ChainOfCustodyViewModel> GetLatestChainOfCustody(long itemId)
		{
			// Get the latest chain of custody for passed item id
			return _db.ChainOfCustody
				.FromSqlRaw("EXEC GetLatestChainOfCustody @p0", itemId)
				.AsEnumerable();
		}

		/// <summary>
		/// Retrieves all chain of custody information and formats it according to user and organization preferences.
		/// </summary>
		public async Task<List<ChainOfCustodyViewModel>> GetChainOfCustodyFull(long itemId, long selectedOrganizationId, long userIdForFormatting, long? languageTemplateId)
		{
			// Get all the chain of custody for passed item id
			List<ChainOfCustodyViewModel> result = new List<ChainOfCustodyViewModel>();
			// _db is assigned per call and disposed at the end of the using block, so
			// GetChainOfCustody, GetLatestChainOfCustody and GetUser only work while one of the
			// Full methods is running. Sharing one instance across concurrent calls would
			// overwrite the field.
			using (_db = _dbFactory())
			{
				// Set the formatting helper preferences
				_personFormattingHelper.SetOrganizationAndUser(selectedOrganizationId, userIdForFormatting);

				// The raw stored-procedure query is materialised here so the rows can be
				// enumerated twice, once to find the first transaction and once to format each
				// row.
				result = GetChainOfCustody(itemId).ToList();
				if (result.Any())
				{
					// To distinguish the "New Item" transaction, we'll need the first transaction as well
					ChainOfCustodyViewModel firstTransaction = result.OrderBy(k => k.Date).FirstOrDefault();

					// Loop through each item and update the person and user fields if necessary
					foreach (ChainOfCustodyViewModel coc in result)
					{
						// Only the earliest record by Date can be the new-item entry, and only
						// when its type is exactly lowercase "in". The comparison is
						// case-sensitive here, while the Process methods lower-case the type, so
						// an "IN" first record is not treated as the initial entry.
						bool isInitialTransaction = (firstTransaction.Type == "in" && coc.Id == firstTransaction.Id);
						await ProcessIssuedFrom(coc, selectedOrganizationId, userIdForFormatting, isInitialTransaction);
						await ProcessIssuedTo(coc, selectedOrganizationId, languageTemplateId, userIdForFormatting, isInitialTransaction);
						await ProcessWitness(coc, selectedOrganizationId, userIdForFormatting);
					}
				}
			}

			return result;
		}

		public async Task<ChainOfCustodyViewModel> GetLatestChainOfCustodyFull(long itemId, long selectedOrganizationId, long userIdForFormatting, long? languageTemplateId)
		{
			ChainOfCustodyViewModel result;
			using (_db = _dbFactory())
			{
				// Set the formatting helper preferences
				_personFormattingHelper.SetOrganizationAndUser(selectedOrganizationId, userIdForFormatting);

				// Get the latest chain of custody for passed item id
				result = GetLatestChainOfCustody(itemId).SingleOrDefault();

				// When the item has no latest record, null is returned with no formatting applied.
				if (result != null)
				{
					// Retrieve all coc to distinguish the "New Item" transaction
					List<ChainOfCustodyViewModel> allCoc = GetChainOfCustody(itemId).ToList();
					
					// The full history is still needed here because the latest record alone cannot
					// show whether it is also the earliest one.
					bool isInitialTransaction = false;
					if (allCoc.Any())
					{
						var firstTransaction = allCoc.OrderBy(k => k.Date).FirstOrDefault();
						isInitialTransaction = (firstTransaction.Type == "in" && result.Id == firstTransaction.Id);
					}

					// Get the "Issued From" field
					await ProcessIssuedFrom(result, selectedOrganizationId, userIdForFormatting, isInitialTransaction);

					// Get the "Issued To" field
					await ProcessIssuedTo(result, selectedOrganizationId, languageTemplateId, userIdForFormatting, isInitialTransaction);

					// Get the witness name if the witness id exists
					await ProcessWitness(result, selectedOrganizationId, userIdForFormatting);
				}
			}

			return result;
		}

		public string GetVerificationDetails(string name, string statusName, DateTimeOffset? requestedDate, DateTimeOffset? responseDate, string INAZone, long timeZoneOffset)
		{
			string result = name;

			// With no status, the name is returned unchanged and no verification lines are added.
			if (string.IsNullOrEmpty(statusName))
			{
				return result;
			}

			// Only the exact string "Pending" shows the requested date. Every other non-empty
			// status shows the response date.
			if(statusName == "Pending")
			{
				string requestedOnDate = string.Empty;
				if (requestedDate != null)
				{
					// The offset is dropped by DateTimeOffset.DateTime before conversion, so the
					// stored value is taken as UTC. When the date is null, the label is kept and
					// the value is left empty.
					requestedOnDate = _dateFormattingHelper.FormatDateTime((_dateTimeHelper.ConvertUTCToLocalDateTime(requestedDate.Value.DateTime, INAZone, timeZoneOffset)).DateTime);
				}

				result = result + "\nVerification: " + statusName + "\nRequested Date: " + requestedOnDate;
			}
			else
			{
				string respondedOnDate = string.Empty;
				if (responseDate != null)
				{
					respondedOnDate = _dateFormattingHelper.FormatDateTime((_dateTimeHelper.ConvertUTCToLocalDateTime(responseDate.Value.DateTime, INAZone, timeZoneOffset)).DateTime);
				}
				
				result = result + "\nVerification: " + statusName + "\nResponse Date: " + respondedOnDate;
			}

			return result;
		}

		private async Task ProcessIssuedFrom(ChainOfCustodyViewModel coc, long selectedOrganizationId, long userIdForFormatting, bool isInitialTransaction)
		{
			// Any type other than check in or transfer is issued from a user
			string cocTypeLC = coc.Type.ToLower();
			if (cocTypeLC != "in" && cocTypeLC != "transfer")
			{
				coc.IssuedFrom = await GetUser(coc.IssuedFromId, selectedOrganizationId, userIdForFormatting);
			}
			// Check if we also need to retrieve a person (depending on the type)
			else if ((cocTypeLC == "in" && !isInitialTransaction) || cocTypeLC == "transfer")
			{
				coc.IssuedFrom = await GetPerson(coc.IssuedFromId, selectedOrganizationId, userIdForFormatting);
			}
			// If it's the initial item entry we need to return a user instead
			else if (cocTypeLC == "in" && isInitialTransaction)
			{
				// For the initial entry the receiving user's id is used as the source, so the
				// intake shows the user who entered the item rather than a person lookup.
				coc.IssuedFrom = await GetUser(coc.IssuedToId, selectedOrganizationId, userIdForFormatting);
			}
		}

		private async Task ProcessIssuedTo(ChainOfCustodyViewModel coc, long selectedOrganizationId, long? languageTemplateId, long userIdForFormatting, bool isInitialTransaction)
		{
			// Any type other than check out or transfer is issued to a user, unless it's the initial item entry
			string cocTypeLC = coc.Type.ToLower();
			// The initial entry is excluded here so it falls through to the translated label
			// instead of a user name.
			if (cocTypeLC != "out" && cocTypeLC != "transfer" && !isInitialTransaction)
			{
				coc.IssuedTo = await GetUser(coc.IssuedToId, selectedOrganizationId, userIdForFormatting);
			}
			// Check if we also need to retrieve a person (depending on the type)
			else if (cocTypeLC == "out" || cocTypeLC == "transfer")
			{
				coc.IssuedTo = await GetPerson(coc.IssuedToId, selectedOrganizationId, userIdForFormatting);
			}
			// Other types except disposals are issued to a user
			else if (cocTypeLC != "out" && cocTypeLC != "transfer" && cocTypeLC != "disposals" && !isInitialTransaction)
			{
				coc.IssuedTo = await GetUser(coc.IssuedToId, selectedOrganizationId, userIdForFormatting);
			}
			// If it's the initial item entry we need to return a string instead
			else if ((cocTypeLC != "out" || cocTypeLC != "transfer") && isInitialTransaction)
			{
				coc.IssuedTo = _translationsHelperBase.GetTranslationOrKey("ITEMS.NEW_ITEM_ENTRY_CHAIN", languageTemplateId);
			}
		}

		/// <summary>
		/// A null or non-positive WitnessId leaves WitnessName untouched.
		/// </summary>
		private async Task ProcessWitness(ChainOfCustodyViewModel coc, long selectedOrganizationId, long userIdForFormatting)
		{
			// If the witness id exists, return the name of the user
			if (coc.WitnessId > 0)
			{
				coc.WitnessName = await GetUser(coc.WitnessId.GetValueOrDefault(), selectedOrganizationId, userIdForFormatting);
			}
		}

		/// <summary>
		/// A missing user yields an empty string rather than null, so callers can display the field
		/// directly.
		/// </summary>
		private async Task<string> GetUser(long userId, long selectedOrganizationId, long userIdForFormatting)
		{
			// Get the user
			User user = _db.Users.Find(userId);

			// Format the User
			return user == null ? "" : _userFormattingHelper.UserFieldFormatting(user, $"{user.Name} ({user.Email})", selectedOrganizationId, userIdForFormatting);
		}

		private async Task<string> GetPerson(long personId, long selectedOrganizationId, long userIdForFormatting)
		{
			// Get the person from mongo
			var person = await _mongoPersonHandler.GetMongoPersonByIdOnly(personId);
			string personString = string.Empty;

			if (person != null)
			{
				// Set the formatting helper preferences
				_personFormattingHelper.SetOrganizationAndUser(selectedOrganizationId, userIdForFormatting);

				// Format the Person
				personString = await _personFormattingHelper.PersonFieldFormatting(person, person.Name + (string.IsNullOrEmpty(person.Email) ? "" : $" ({person.Email})"));
			}
			
			return personString;
		}
	}
}
