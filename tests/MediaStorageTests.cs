/*
 * Covers transaction media and media files, using LocalMediaStorageFileHelper on a temporary
 * folder and database rows from the ItemMongoFixture base. A check-in is saved first so that
 * AddTransactionMedia has a record and folder to attach to. UploadMedium writes a decoded
 * signature file, and MediaHelper links thumbnails, falls back to a default image and deletes
 * files. Each test instance gets its own folder, removed in Dispose.
 */
using Core.Db.Models;
using Core.Helpers.Media;
using Core.Helpers.Permissions;
using Core.Helpers.Transactions;
using Core.Helpers.Translations;
using Stubs.Files;
using Xunit;

namespace Backend.Tests;

/// <summary>
/// Transaction media and the media files, on the local-folder storage stand-in.
/// </summary>
public class MediaStorageTests : ItemMongoFixture, IDisposable
{
    /// <summary>
    /// Expected hash of the three bytes abc, which the signature upload test stores.
    /// </summary>
    private const string AbcMd5 = "900150983cd24fb0d6963f7d28e17f72";

    private readonly string root = Path.Combine(Path.GetTempPath(), "media-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// One storage instance is shared by MediaHelper and TransactionUpdateHelper, so the files they
    /// write can be read back under root.
    /// </summary>
    private readonly LocalMediaStorageFileHelper storage;

    public MediaStorageTests() => storage = new LocalMediaStorageFileHelper(root);

    /// <summary>
    /// Takes over from the fixture's Dispose through the re-declared IDisposable, running the
    /// fixture cleanup before removing the folder.
    /// </summary>
    public new void Dispose()
    {
        base.Dispose();
        Directory.Delete(root, true);
    }

    private MediaHelper NewMediaHelper() => new(dbFactory, new TranslationsHelperBase(dbFactory), mongo, storage, new PermissionsHelper(dbFactory));

    /// <summary>
    /// Joins the parts and returns their file URI, the form the local storage uses for a medium's
    /// temporary URL.
    /// </summary>
    private static string Uri(params string[] path) => new Uri(Path.Combine(path)).AbsoluteUri;

    [Fact]
    public async Task AddTransactionMedia_AddsTheMediumAndItsChainOfCustodyRow()
    {
        long checkInId, folderId;
        using (var db = dbFactory())
        {
            var folder = new MediaFolder { Name = "Check-ins", OfficeId = officeA, OrganizationId = orgA, Active = true };
            db.MediaFolders.Add(folder);
            db.SaveChangesNoHistory();
            // The check-in's RootMediaFolderId is the folder the new medium's chain-of-custody row
            // takes.
            var checkIn = new CheckIn { ReturnedById = 11, CheckedInById = userId, LocationId = shelfA, OrganizationId = orgA, OfficeId = officeA, RootMediaFolderId = folder.Id };
            db.CheckIns.Add(checkIn);
            db.SaveChangesNoHistory();
            (checkInId, folderId) = (checkIn.Id, folder.Id);
        }

        // Adds one file entry to check-in checkInId as userId, in org A and office A.
        await new TransactionMediaFilesHelper(dbFactory, new MediaCocHelper(dbFactory), NewMediaHelper())
            .AddTransactionMedia<CheckIn>(userId, checkInId, new List<MediumFileData> { new() { Name = "a.png", OldName = "a.png" } }, orgA, officeA, null);

        using var check = dbFactory();
        var medium = check.Media.Single();
        var coc = check.MediumCoCs.Single();
        // The chain-of-custody row ties the medium to the check-in, the uploading user, a Create
        // activity and the check-in's root folder.
        Assert.Equal((medium.Id, MediaUploadType.CheckIn, checkInId, userId, ActivityType.Create, (long?)folderId),
            (coc.MediumId, coc.MediaType, coc.EntityId, coc.UserId, coc.ActivityType, coc.MediaFolderId));
        // The check-in's MediaAmount is raised to 1 for the one medium added.
        Assert.Equal(1, check.CheckIns.Single().MediaAmount);
    }

    [Fact]
    public async Task UploadMedium_StoresTheSignatureUnderANewPngNameWithItsHash()
    {
        var medium = new MediumMove();

        // The base64 text is decoded and saved under a generated name, which is written onto the
        // medium together with the hash and the uploader.
        await new TransactionUpdateHelper(storage).UploadMedium(Convert.ToBase64String("abc"u8.ToArray()), userId, medium);

        Assert.EndsWith(".png", medium.Name);
        Assert.Equal("abc", File.ReadAllText(Path.Combine(root, medium.Name)));
        Assert.Equal((AbcMd5, userId), (medium.Hash, medium.UploadUserId));
    }

    [Fact]
    public async Task MediaHelper_LinksThumbnailsFallsBackToTheDefaultImageAndDeletesFiles()
    {
        var helper = NewMediaHelper();
        var medium = new Medium { Id = 5, Name = "m.jpg", ThumbnailName = "t.png", OldName = "a.pdf", Active = true, OrganizationId = orgA };

        // With a thumbnail present, TempUrl points at the thumbnail file under root, and its
        // expiry lies in the future.
        await helper.SetMediumDetails(medium, true, false, userId, orgA, null);
        Assert.Equal((Uri(root, "t.png"), true), (medium.TempUrl, medium.HasThumbnailAccess));
        Assert.True(medium.TempUrlExpires > DateTimeOffset.UtcNow);

        // With an on-premise server set at loopback port 1, the thumbnail falls back to the
        // default image chosen by OldName's pdf extension.
        medium.OnPremiseServer = new OnPremiseServer { Url = "http://127.0.0.1:1/" };
        await helper.GetOpfsMediaThumbnail(medium);
        Assert.Equal(Uri(root, "default-images", "pdf.png"), medium.TempUrl);

        File.WriteAllText(Path.Combine(root, "m.jpg"), "m");
        File.WriteAllText(Path.Combine(root, "t.png"), "t");
        // Deleting removes both the main file and the thumbnail.
        await helper.PermenantlyDeleteMedia(medium);
        Assert.Empty(Directory.GetFiles(root));
        // A medium whose file does not exist is deleted without throwing.
        await helper.PermenantlyDeleteMedia(new Medium { Name = "gone.jpg" });
    }
}
