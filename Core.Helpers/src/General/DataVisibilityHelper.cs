/*
 * Looks up the database id of the data-visibility row whose Name equals the enum member's name,
 * opening a new context for each call.
 */
using Core.Db;
using Core.Db.Models;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.General;

public class DataVisibilityHelper : IDataVisibilityHelper
{
    private readonly Func<TrackerContext> dbFactory;

    public DataVisibilityHelper(Func<TrackerContext> dbFactory)
    {
        this.dbFactory = dbFactory;
    }

    public async Task<long> GetDatavisibilityId(DataVisibility visibility)
    {
        var visibilityName = Enum.GetName(typeof(DataVisibility), visibility);
        using var db = dbFactory();
        // SingleAsync throws if no row, or more than one row, has that name.
        var visibilityFromDb = await db.DataVisibilityModels.SingleAsync(d => d.Name == visibilityName);
        return visibilityFromDb.Id;
    }
}
