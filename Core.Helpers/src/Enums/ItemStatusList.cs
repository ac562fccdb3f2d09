/*
 * Loads the whole status table once, through a context the factory creates and the constructor
 * disposes, and resolves the ids of three fixed status names so callers compare ids without
 * further queries. Single throws unless exactly one row carries each name, so construction fails
 * if any of the three is missing or duplicated.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Collections.Generic;
using Core.Db;
using Core.Db.Models;

namespace Core.Helpers.Enums {
    public class ItemStatusList : IItemStatusList {

        public const string ItemStatusField = "StatusId";

        public long In { get; private set; }

        public long Out { get; private set; }

        public long Disposed { get; private set; }

        public string InName => "Checked In";

        public string OutName => "Checked Out";

        public string DisposedName => "Disposed";
        
        public List<ItemStatus> Statuses { get; set; }

        public ItemStatusList(Func<TrackerContext> dbFactory) {
            using var context = dbFactory.Invoke();
            Statuses = context.Statuses.ToList();
            In = GetStatusId(InName);
            Out = GetStatusId(OutName);
            Disposed = GetStatusId(DisposedName);
        }

        private long GetStatusId(string statusName) {
            var statusId = Statuses.Where(s => s.Name == statusName).Select(s => s.Id).Single();
            return statusId;
        }
    }
}
