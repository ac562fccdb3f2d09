/*
 * Declares hashing, upload, delete and URL lookup for stored media.
 */
namespace Core.Helpers.Files
{
    /// <summary>
    /// Stores, hashes and locates media files in file storage.
    /// </summary>
    public interface IMediaStorageFileHelper
    {
        string MD5FromStream(Stream stream);
        Task Stream(Stream stream, string fileName, string folder = "", bool overwrite = true, string contentType = "");
        Task DeleteFileAsync(string fileName);
        string GetDefaultImageUrl(string oldName, string name, bool active);
        /// <summary>
        /// Gives its results through the ref parameters: the expiry and the temporary and video
        /// thumbnail URLs.
        /// </summary>
        void SetThumbnailUrl(string thumbnailName, string oldName, string name, ref DateTimeOffset tempUrlExpires, bool isVideo, ref string videoThumbnailUrl, ref string tempUrl);
    }
}
