/*
 * Turns a sequential case id, given as dotted numbers or as a BSON value, into a chain of
 * NestedSection links, each holding one number and pointing to the next. The string path validates
 * and then builds the chain; the BSON path recurses through Nested fields.
 */
using System;
using System.Text.RegularExpressions;
using Core.Db.Mongo;
using MongoDB.Bson;
namespace Core.Db.Helpers
{
    public static class StringToNestedSectionExtention
    {
        public static NestedSection ToNestedSection(this String sequentialCaseId)
        {
            if (String.IsNullOrWhiteSpace(sequentialCaseId))
            {
                return null;
            }
            NestedSection? head = null;
            NestedSection? current = null;
            // Only digit runs joined by single dots pass, e.g. "3.12.7"; "3..7", "3." or "a.1"
            // throw below.
            Regex dottedNumbersRegex = new Regex(@"^[0-9]+?(\.[0-9]+?)*?$");
            if (!dottedNumbersRegex.IsMatch(sequentialCaseId))
            {
                throw new Exception($"Sequential Case Id is '{sequentialCaseId}' but has to consist of numbers divided by dots.\n");
            }

            var sections = sequentialCaseId.Split('.');
            // Building from the last section backward lets each new head point at the chain
            // already made: "3.12.7" yields 3 → 12 → 7.
            for (int i = sections.Length - 1; i >= 0; i--)
            {
                head = new NestedSection(Int32.Parse(sections[i]), null) { Nested = current };
                current = head;
            }
            return head;
        }

        public static NestedSection ToNestedSection(this BsonValue value)
        {
            if (value == BsonNull.Value || value == null)
                return null;

            if (!(value is BsonDocument))
            {
                return ToNestedSection(value.ToString());
            }
            else
            {
                // A missing or null Nested field ends the chain at this link.
                if (!value.ToBsonDocument().Contains("Nested") || (value.ToBsonDocument().Contains("Nested") && value["Nested"] == BsonNull.Value))
                {
                    return new NestedSection(value["Section"].AsInt32, null);
                }
                else
                    return new NestedSection(value["Section"].AsInt32, value["Nested"].ToNestedSection());
            }
        }

        public static string GetItemSequentialCaseId(this BsonDocument item)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<NestedSection>(item["SequentialCaseId"].ToString()).ToString();
        }
    }
}
