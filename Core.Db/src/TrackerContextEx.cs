/*
 * Extension query that gives the ids of locations in offices of the organizations where the user
 * is an admin.
 */
using Core.Db.Models;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json.Serialization;

namespace Core.Db
{
    public static class TrackerContextEx
    {
        public static IQueryable<long> GetLocationsWhereUserIsOrgAdminIQueryble(this TrackerContext db, ICollection<long> idsOfOrgsWhereUserIsAdmin)
        {
            // ToList runs the office query at once, while the returned location query stays
            // deferred and carries these ids as an IN list. An empty org set yields no offices and
            // so no locations.
            var idsOfOfficesInOrgsWhereUserIsAdmin = db.Offices.Where(o => idsOfOrgsWhereUserIsAdmin.Contains(o.OrganizationId)).Select(o => o.Id).ToList();
            return db.Locations.Where(l => idsOfOfficesInOrgsWhereUserIsAdmin.Contains(l.OfficeId)).Select(l => l.Id);
        }
    }
}
