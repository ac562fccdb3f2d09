/*
 * Checks the custom JSON converters the models use, with System.Text.Json and, for tasks,
 * Newtonsoft.Json. The forbidden converters replace a forbidden record's content with empty values
 * on output, while visible records and the objects themselves keep their data. The value
 * converters read loosely typed input, such as numbers sent as strings, empty strings or nulls,
 * into the models' declared types. The private Loose class applies four general converters to
 * plain properties so their handling of mixed tokens can be checked side by side.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Core.Db.JsonConverters;
using Core.Db.Models;
using Core.Db.Mongo;
using MongoDB.Bson;
using Xunit;

namespace Backend.Tests;

public class JsonConverterTests
{
    [Fact]
    public void ForbiddenConverters_BlankForbiddenRecordsAndKeepVisibleOnes()
    {
        var options = new JsonSerializerOptions { Converters = { new ItemViewModelForbiddenConverter(), new NoteItemForbiddenConverter() } };
        // Serializes and then reparses, so properties can be read by their written, camel-cased
        // names.
        JsonNode Write<T>(T value) => JsonNode.Parse(JsonSerializer.Serialize(value, options));

        var item = Write(new ItemViewModel { Id = 5, Description = "Red bicycle", PrimaryCaseOfficers = new List<string> { "Ann Lee" }, IsForbidden = true });
        // A forbidden item is written with id 0 and a null description, but isForbidden stays
        // true.
        Assert.Equal((0L, null, true), ((long)item["id"], (string)item["description"], (bool)item["isForbidden"]));
        // List properties become empty arrays rather than null.
        Assert.Empty(item["primaryCaseOfficers"].AsArray());
        Assert.Equal("Red bicycle", (string)Write(new ItemViewModel { Description = "Red bicycle" })["description"]);

        // A forbidden note loses its id, entity id and text.
        var note = Write(new NoteItem { Id = 3, EntityId = 5, Text = "Seen at the shed", IsForbidden = true });
        Assert.Equal((0L, 0L, null), ((long)note["id"], (long)note["entityId"], (string)note["text"]));
        Assert.Equal("Seen at the shed", (string)Write(new NoteItem { Text = "Seen at the shed" })["text"]);
        // Reading goes through the same converter and accepts the entity id as the string 9.
        Assert.Equal(9, JsonSerializer.Deserialize<NoteItem>("""{"entityId":"9"}""", options).EntityId);

        var task = new Tsk { Id = 4, Title = "Check the shed", IsForbidden = true };
        var forbiddenNote = new NoteTask { Id = 3, Text = "Seen at the shed", IsForbidden = true };
        // Tsk and NoteTask blank forbidden content under Newtonsoft serialization without any
        // options being passed.
        Assert.DoesNotContain("shed", Newtonsoft.Json.JsonConvert.SerializeObject(task) + Newtonsoft.Json.JsonConvert.SerializeObject(forbiddenNote));
        // Blanking affects only the output: the objects still hold their values after serializing.
        Assert.Equal((4L, "Check the shed", 3L, "Seen at the shed"), (task.Id, task.Title, forbiddenNote.Id, forbiddenNote.Text));
    }

    [Fact]
    public void ValueConverters_ReadTheLooseFormsTheModelsAccept()
    {
        // The numeric string 7 becomes 7, an empty string becomes null, and a plain number passes
        // through.
        var address = JsonSerializer.Deserialize<AddressPeople>("""{"StateId":"7","CountryId":"","AddressTypeId":3}""");
        Assert.Equal((7L, null, 3L), (address.StateId, address.CountryId, address.AddressTypeId));
        // A null day count reads as 0.
        Assert.Equal(0, JsonSerializer.Deserialize<AutoDispositionSetting>("""{"DaysToFollowUp":null}""").DaysToFollowUp);
        // Conversion runs both ways: a numeric Id becomes the string 42, and a string EntityId
        // becomes the number 12.
        var datum = JsonSerializer.Deserialize<FormDatumMongo>("""{"Id":42,"EntityId":"12"}""");
        Assert.Equal(("42", 12L), (datum.Id, datum.EntityId));
        // ISO text ending in Z is read as a UTC DateTime, and a decimal number read into a string
        // field keeps its text 20.5.
        var caseVm = JsonSerializer.Deserialize<CaseViewModel>("""{"OffenseDate":"2026-03-04T05:06:07Z","NextItemId":20.5}""");
        Assert.Equal((new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc), "20.5"), (caseVm.OffenseDate, caseVm.NextItemId));
        // Whitespace-only date text reads as null instead of failing.
        Assert.Null(JsonSerializer.Deserialize<CaseViewModel>("""{"OffenseDate":" "}""").OffenseDate);
        var id = ObjectId.GenerateNewId();
        // The ObjectId is written in its string form and read back to an equal id.
        var history = JsonSerializer.Serialize(new ItemHistoryViewModel { HistoryId = id });
        Assert.Contains($"\"HistoryId\":\"{id}\"", history);
        Assert.Equal(id, JsonSerializer.Deserialize<ItemHistoryViewModel>(history).HistoryId);
    }

    /// <summary>
    /// Applies four general converters to plain properties so each can be fed mixed tokens within
    /// one array.
    /// </summary>
    private class Loose
    {
        [JsonConverter(typeof(NullToLongConverter))] public long Count { get; set; }
        [JsonConverter(typeof(DynamicFieldModelToString))] public string Answer { get; set; }
        [JsonConverter(typeof(StringToObjectConverter))] public object Value { get; set; }
        [JsonConverter(typeof(DictionaryArrayConverter))] public Dictionary<string, string>[] Rows { get; set; }
    }

    [Fact]
    public void LooseValueConverters_TurnMixedTokensIntoTheDeclaredTypes()
    {
        var read = JsonSerializer.Deserialize<Loose[]>("""
            [{"Count":null,"Answer":true,"Value":5000000000,"Rows":[{"a":5,"b":true},{"c":"x"}]},
             {"Count":[],"Answer":12,"Value":[1,"skip",{"k":2},[3],4]},
             {"Count":8,"Answer":"text","Value":"2026-01-02"},
             {"Answer":1.5,"Value":[2.5],"Rows":[{"a":null}]}]
            """);
        // Null, an empty array and a missing property all give 0; only the number 8 is kept.
        Assert.Equal(new[] { 0L, 0L, 8L, 0L }, read.Select(r => r.Count));
        // Booleans and numbers are turned into text: true becomes True, and 1.5 stays 1.5.
        Assert.Equal(new[] { "True", "12", "text", "1.5" }, read.Select(r => r.Answer));
        Assert.Equal(new object[] { 2.5 }, (List<object>)read[3].Value);
        // A JSON null inside a row becomes a null string.
        Assert.Null(read[3].Rows.Single()["a"]);
        // A number beyond int range is read as long.
        Assert.Equal(5000000000L, read[0].Value);
        // In an array, numbers become longs and an object is kept as its raw JSON text, while the
        // string skip and the nested array are dropped.
        Assert.Equal(new object[] { 1L, """{"k":2}""", 4L }, (List<object>)read[1].Value);
        // A date-shaped string is read as a DateTime, not kept as text.
        Assert.Equal(new DateTime(2026, 1, 2), read[2].Value);
        // Row values of any type become strings, kept in order.
        Assert.Equal(new[] { "5", "True", "x" }, read[0].Rows.SelectMany(r => r.Values));
    }
}
