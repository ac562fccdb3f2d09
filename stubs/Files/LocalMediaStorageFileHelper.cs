// Stand-in for the blob storage behind Core.Helpers.Files.IMediaStorageFileHelper: keeps the media files in a
// local folder (callers pass bare names at the container root) and hands out file:// URIs in place of the
// storage's temporary URLs.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Core.Helpers.Files;

namespace Stubs.Files
{
    public class LocalMediaStorageFileHelper : IMediaStorageFileHelper
    {
        private readonly string rootFolder;

        public LocalMediaStorageFileHelper(string rootFolder)
        {
            this.rootFolder = rootFolder;
            Directory.CreateDirectory(rootFolder);
        }

        private string Uri(string path) => new Uri(Path.Combine(rootFolder, path)).AbsoluteUri;

        /// <summary>
        /// Lowercase hex MD5 of the stream from its position to its end; the stream is left at its end.
        /// </summary>
        public string MD5FromStream(Stream stream) => Convert.ToHexStringLower(MD5.HashData(stream));

        public async Task Stream(Stream stream, string fileName, string folder = "", bool overwrite = true, string contentType = "")
        {
            var path = Path.Combine(rootFolder, folder ?? "", fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using var file = new FileStream(path, overwrite ? FileMode.Create : FileMode.CreateNew);
            await stream.CopyToAsync(file);
        }

        public Task DeleteFileAsync(string fileName)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
                File.Delete(Path.Combine(rootFolder, fileName));
            return Task.CompletedTask;
        }

        /// <summary>
        /// The image for a file type: default-images/{extension}.png, or inactive.png for an inactive medium.
        /// </summary>
        public string GetDefaultImageUrl(string oldName, string name, bool active)
        {
            var extension = Path.GetExtension(oldName ?? name ?? "").TrimStart('.').ToLowerInvariant();
            var image = !active ? "inactive" : extension == "" ? "file" : extension;
            return Uri(Path.Combine("default-images", image + ".png"));
        }

        /// <summary>
        /// URIs that stand for the storage's temporary links, valid for an hour: a video gets a link to its
        /// thumbnail and one to the file, anything else a link to the thumbnail.
        /// </summary>
        public void SetThumbnailUrl(string thumbnailName, string oldName, string name, ref DateTimeOffset tempUrlExpires, bool isVideo, ref string videoThumbnailUrl, ref string tempUrl)
        {
            tempUrlExpires = DateTimeOffset.UtcNow.AddHours(1);
            if (isVideo)
            {
                videoThumbnailUrl = Uri(thumbnailName);
                tempUrl = Uri(name);
            }
            else
                tempUrl = Uri(thumbnailName);
        }
    }
}
