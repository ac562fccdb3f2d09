/*
 * Holds the options and the blanking step shared by the note converters: a public static
 * camelOptions with StringToLongConverter, and HandleForbidden, which clears a Note in place when
 * it is flagged IsForbidden.
 */
using Core.Db.Models;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Db.JsonConverters;

public class NoteForbiddenConverterBase
{
    /// <summary>
    /// Public so other converters can serialize with it; its static constructor registers
    /// StringToLongConverter before any access to this field.
    /// </summary>
    public static readonly JsonSerializerOptions camelOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };
    static NoteForbiddenConverterBase()
    {
        camelOptions.Converters.Add(new StringToLongConverter());
    }
    public static void HandleForbidden(Note value)
    {
        // The instance is changed in place and IsForbidden itself is left set.
        if (value.IsForbidden)
        {
            value.Id = 0;
            value.EntityId = 0;
            value.Text = null;
            // The date is replaced with the current UTC time, not a default value.
            value.Date = DateTime.UtcNow;
            value.UserId = 0;
            value.User = null;
            value.OfficeId = 0;
            value.Office = null;
            value.NoteCategory = null;
            value.NoteCategoryId = null;
        }
    }
}
