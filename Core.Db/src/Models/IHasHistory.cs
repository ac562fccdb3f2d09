/*
 * Generic history-bearing entity: creation and update times, plus a factory for its history record
 * T.
 */
using Core.Db.Models;
using System;
using Core.Db.Mongo;
using Core.Db.Helpers;

namespace Core.Db.Models
{
    public interface IHasHistory<T> : IEntity
    {
        DateTimeOffset CreateDateTime { get; set; }

        DateTimeOffset? UpdatedDateTime { get; set; }

        T CreateHistoryEntity();
    }
}
