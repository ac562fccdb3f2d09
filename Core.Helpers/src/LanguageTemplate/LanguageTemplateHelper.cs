/*
 * Picks a language template id for a user in an organization from that organization's active
 * templates, preferring the user's own template, then one flagged as default, then the first one
 * found.
 */
using Core.Db;
using Core.Db.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Core.Helpers.LanguageTemplate;
public class LanguageTemplateHelper : ILanguageTemplateHelper
{
    private readonly Func<TrackerContext> dbFactory;

    public LanguageTemplateHelper(Func<TrackerContext> dbFactory)
    {
        this.dbFactory = dbFactory;
    }

    public async Task<long> CurrentLanguageTemplateId(long? userId, long orgId)
    {
        using var db = dbFactory();
        // A null or unknown userId leaves user null, so the user's-own-template match below finds
        // nothing and falls through.
        var user = await db.Users.SingleOrDefaultAsync(u =>u.Id == userId);
        IQueryable<OrganizationLanguageTemplate> query = db.OrganizationLanguageTemplates.Where(i => i.OrganizationId == orgId && i.IsActive);

        var templates = await query.ToListAsync();
        var templateToReturn = templates.FirstOrDefault(t => t.LanguageTemplateId == user?.LanguageTemplateId);
        if (templateToReturn != null)
        {
            return templateToReturn.LanguageTemplateId;
        }
        templateToReturn = templates.FirstOrDefault(t => t.IsDefault);
        if (templateToReturn != null)
        {
            return templateToReturn.LanguageTemplateId;
        }
        // Without an OrderBy, which active template comes first depends on the order the database
        // returns the rows in.
        templateToReturn = templates.FirstOrDefault();
        if (templateToReturn != null)
        {
            return templateToReturn.LanguageTemplateId;
        }

        // Reached only when the organization has no active templates at all.
        throw new Exception("This org has no language templates!");
    }
}
