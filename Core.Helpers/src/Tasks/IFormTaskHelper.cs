/*
 * Saves form data for a Tsk loaded from the database, given the edited task info and the caller's
 * ids, and returns a string.
 */
using System.Threading.Tasks;
using Core.Db;
using Core.Db.Helpers;
using Core.Db.Models;

namespace Core.Helpers.Tasks
{
    public interface IFormTaskHelper
    {
        Task<string> SaveTaskFormData(TrackerContext db, Tsk taskFromDb, EditedTaskBasicInfo taskUpdate, long userId, long organizationId, long officeId, long languageTemplateId);
    }
}
