namespace Core.Db.JsonConverters;

/// <summary>
/// Reads an id that arrives either as an ObjectId string or as a number into a string property.
/// </summary>
public class NumberToObjectIdStringConverter : NumberToStringConverter
{
}
