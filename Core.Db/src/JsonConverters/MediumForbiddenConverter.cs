/*
 * Writes Medium as camel-cased JSON and reads it back with this class's own options, which have no
 * StringToLongConverter. A medium marked IsForbidden is blanked first on the passed instance.
 * Every medium written, forbidden or not, loses its UploadUser, and each chain-of-custody entry
 * loses its links back to the medium, the user, and from its emails to the entry and the email
 * collection, so the object stays changed after Write returns.
 */
using Core.Db.Models;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Db.JsonConverters;

public class MediumForbiddenConverter : JsonConverter<Medium>
{
    /// <summary>
    /// Unlike most converters here, no StringToLongConverter is added, so long fields are read only
    /// from JSON numbers unless Medium itself says otherwise.
    /// </summary>
    static readonly JsonSerializerOptions camelOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };
    public override Medium Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        return JsonSerializer.Deserialize<Medium>(ref reader, camelOptions);
    }
    public override void Write(Utf8JsonWriter writer, Medium value, JsonSerializerOptions options)
    {
        // IsForbidden is not reset, and fields not named here keep their values.
        if (value.IsForbidden)
        {
            value.Id = 0;
            // The enum is reset to MediaUploadType.Unassigned, since it cannot be null.
            value.MediaType = MediaUploadType.Unassigned;
            value.EntityId = 0;
            value.UploadUserId = 0;
            value.UploadUser = null;
            value.Active = false;
            value.IsDeleted = false;
            // With MediumCoCs null, the loop below finds nothing to strip for a forbidden medium.
            value.MediumCoCs = null;
            value.OrganizationId = 0;
            value.OfficeId = 0;
            value.MediaCategory = null;
            value.Description = null;
            value.PrimaryCase = null;
            value.OnPremiseServerId = null;
            value.OnPremiseServer = null;
            value.MediaFolder = null;
            value.MediaFolderId = null;
            value.FileLocation = null;
            value.TempUrl = null;
            value.SharedItem = null;
        }
        // Cleared for every medium, not only forbidden ones.
        value.UploadUser = null;
        // Each entry's links back to the medium and user are cut, and each email's links back to
        // its entry and collection, so the serializer does not walk from the medium into an entry
        // and back out again.
        if (value.MediumCoCs != null)
        {
            foreach (var mediumCoC in value.MediumCoCs)
            {
                if (mediumCoC.MediaEmails != null)
                {
                    foreach (var mediaEmail in mediumCoC.MediaEmails)
                    {
                        mediaEmail.MediumCoC = null;
                        mediaEmail.MediaEmailCollection = null;
                    }
                }
                mediumCoC.Medium = null;
                mediumCoC.User = null;
            }
        }
        JsonSerializer.Serialize(writer, value, camelOptions);
    }
}
