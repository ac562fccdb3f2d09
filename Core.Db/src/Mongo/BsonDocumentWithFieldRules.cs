/*
 * Wraps a BsonDocument so that writes through its indexer skip any field named in a hidden-field
 * set, while reads pass straight to the inner document. The one-argument constructor uses an empty
 * set, so every write goes through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace Core.Db.Mongo
{
    public class BsonDocumentWithFieldRules : IBsonDocument
    {
        public BsonDocument Inner { get; }

        private readonly ISet<string> hiddenFields;

        public BsonDocumentWithFieldRules(BsonDocument inner, ISet<string> hiddenFields)
        {
            this.Inner = inner;
            this.hiddenFields = hiddenFields;
        }

        public BsonDocumentWithFieldRules(BsonDocument inner) {
            this.Inner = inner;
            this.hiddenFields = new HashSet<string>();
        }

        public BsonValue this[string name] {
            get => this.Inner[name];
            set {
                // Matching follows the set's own comparer. A hidden name is dropped silently, and
                // the old value is kept.
                if (hiddenFields.Contains(name))
                    return;
                this.Inner[name] = value;
            }
        }
    }
}
