/*
 * History stamp: time plus the acting user's id and name.
 */
using System;

namespace Core.Db.Mongo;

public interface IHistoryMongo
{
    DateTime TimeStamp { get; set; }
    long HistoryUserId { get; set; }
    string HistoryUserName { get; set; }
}
