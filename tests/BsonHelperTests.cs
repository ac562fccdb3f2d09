using Core.Db.Helpers;
using Core.Db.Mongo;
using MongoDB.Bson;
using MongoDB.Driver;
using Xunit;

namespace Backend.Tests;

public class BsonHelperTests
{
    [Fact]
    public void BsonExtensions_MapNullsAndRenderFilters_FieldRulesIgnoreWritesToHiddenFields()
    {
        // BsonNull gives a null string, not its text form.
        Assert.Null(BsonNull.Value.ToNullString());
        Assert.Equal("12", new BsonInt64(12).ToNullString());
        Assert.Equal(new BsonArray { 1, 4 }, new BsonArray { 1 }.SafeAdd(4));
        Assert.Equal("""{ "Make" : "Acme", "Count" : { "$gt" : 2 } }""",
            (Builders<BsonDocument>.Filter.Eq("Make", "Acme") & Builders<BsonDocument>.Filter.Gt("Count", 2)).RenderQueryToString());

        var inner = new BsonDocument { { "Owner", "Ann" } };
        // Owner is in the rule set, so writes to it are ignored. Writes to any other field go
        // through to the wrapped document.
        var doc = new BsonDocumentWithFieldRules(inner, new HashSet<string> { "Owner" });
        doc["Owner"] = "Bo";
        doc["Make"] = "Acme";
        Assert.Equal(new BsonDocument { { "Owner", "Ann" }, { "Make", "Acme" } }, inner);
    }

    [Fact]
    public void NestedSection_IsBuiltFromDottedTextOrStoredDocumentsAndRejectsOtherText()
    {
        var chain = "3.10.2".ToNestedSection();
        Assert.Equal((3, 10, 2, null), (chain.Section, chain.Nested.Section, chain.Nested.Nested.Section, chain.Nested.Nested.Nested));
        // Whitespace-only text gives null. Malformed text throws instead: an empty part, a letter,
        // a negative number or an inner space.
        Assert.Null(" ".ToNestedSection());
        foreach (var bad in new[] { "3..2", "3.a", "-1", "3. 2" })
            Assert.Throws<Exception>(() => bad.ToNestedSection());

        var stored = new BsonDocument { { "Section", 3 }, { "Nested", new BsonDocument { { "Section", 1 }, { "Nested", BsonNull.Value } } } };
        Assert.Equal("3.1", stored.ToNestedSection().ToString());
        Assert.Equal("7.4", new BsonString("7.4").ToNestedSection().ToString());
        Assert.Null(BsonNull.Value.ToNestedSection());
        // The item's SequentialCaseId document is rendered as dotted text.
        Assert.Equal("3.1", new BsonDocument("SequentialCaseId", stored).GetItemSequentialCaseId());
    }
}
