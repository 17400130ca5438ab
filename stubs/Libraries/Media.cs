// Stand-in for Plugin.Media (camera and gallery): returns the image file the device was handed, copied as the options ask.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        static readonly object gate = new object();
        static string handedFile;

        public static IMedia Current { get; } = new MediaImplementation();

        /// <summary>Raised when the device hands an image file (`camera PATH`).</summary>
        public static event EventHandler Handed;

        /// <summary>The image file the device handed with `camera PATH`; consumed by the next camera, gallery or scanner.</summary>
        public static string HandedFile
        {
            get { lock (gate) return handedFile; }
            set
            {
                lock (gate) handedFile = value;
                Handed?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>Takes the handed file away (null when none was handed: the user cancelled).</summary>
        public static string TakeHandedFile()
        {
            lock (gate)
            {
                var file = handedFile;
                handedFile = null;
                return file;
            }
        }
    }

    class MediaImplementation : IMedia
    {
        public static string PicturesFolder => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pictures");

        public Task<bool> Initialize() => Task.FromResult(true);

        /// <summary>
        /// Fixed to true here, whereas Plugin.Media reports whether the device has a camera.
        /// </summary>
        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            // PhotoSize and CompressionQuality are ignored: the handed file is copied unchanged,
            // where Plugin.Media resizes and compresses it.
            return Task.FromResult(Store(options?.Directory, options?.Name, options?.SaveToAlbum == true));
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            return Task.FromResult(Store(null, null, false));
        }

        static MediaFile Store(string directory, string name, bool saveToAlbum)
        {
            var source = CrossMedia.TakeHandedFile();
            if (source == null || !File.Exists(source))
            {
                return null;
            }
            var folder = System.IO.Path.Combine(PicturesFolder, directory ?? "");
            Directory.CreateDirectory(folder);
            var extension = System.IO.Path.GetExtension(source);
            var fileName = string.IsNullOrEmpty(name)
                ? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + extension
                : (System.IO.Path.HasExtension(name) ? name : name + extension);
            var path = System.IO.Path.Combine(folder, fileName);
            File.Copy(source, path, true);
            return new MediaFile(path, saveToAlbum ? path : null);
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }

    public enum PhotoSize
    {
        Full,
        Small,
        Medium
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CompressionQuality { get; set; } = 100;
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public int CompressionQuality { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public bool SaveToAlbum { get; set; }
    }

    public sealed class MediaFile : IDisposable
    {
        public MediaFile(string path, string albumPath)
        {
            Path = path;
            AlbumPath = albumPath;
        }

        public string Path { get; }

        public string AlbumPath { get; }

        public Stream GetStream() => File.OpenRead(Path);

        public void Dispose()
        {
        }
    }
}
