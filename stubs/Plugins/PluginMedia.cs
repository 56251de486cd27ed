// Stands in for the Plugin.Media package (CrossMedia, MediaFile, PickMediaOptions, StoreCameraMediaOptions,
// PhotoSize): the gallery and the camera of the stand-in phone. Both give the newest image file of the
// phone's pictures folder, env CALTARIX_PICTURES (default "<storage folder>/Pictures"); null when there is
// none, as when the user cancels.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using caltarix.Plugins;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation
    {
        static readonly string[] Extensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp" };

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options)
        {
            return Task.FromResult(NewestPicture());
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.FromResult(NewestPicture());
        }

        static MediaFile NewestPicture()
        {
            var folder = Environment.GetEnvironmentVariable("CALTARIX_PICTURES");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(PhoneStorage.Folder, "Pictures");
            if (!Directory.Exists(folder))
                return null;

            var newest = new DirectoryInfo(folder).GetFiles()
                .Where(f => Extensions.Contains(f.Extension.ToLowerInvariant()))
                .OrderByDescending(f => f.LastWriteTimeUtc)
                .FirstOrDefault();

            return newest == null ? null : new MediaFile(newest.FullName);
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Medium
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }
    }
}
