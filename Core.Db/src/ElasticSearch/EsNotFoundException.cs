/*
 * An exception whose two constructors pass a message, and optionally an inner exception, straight
 * to Exception.
 */
using System;

namespace Core.Db.ElasticSearch;
public class EsNotFoundException : Exception
{
    public EsNotFoundException(string message) : base(message) { }
    public EsNotFoundException(string message, Exception inner) : base(message, inner) { }
}
