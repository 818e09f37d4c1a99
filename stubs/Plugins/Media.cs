// Stand-in for Plugin.Media (Xam.Plugin.Media): camera and gallery. There is no camera: the user names a picture file
// through a "photo" Prompt (answered by the host or a test); an empty answer means the user cancelled.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Large, MaxWidthHeight }

    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; }
        public int CustomPhotoSize { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public int? MaxWidthHeight { get; set; }
        public bool SaveMetaData { get; set; }
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public bool? AllowCropping { get; set; }
        public bool SaveToAlbum { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new Camera();

        /// <summary>
        /// Unlike the plugin, which checks the device, this stub always reports a camera and photo
        /// support, and Initialize finishes at once. TakePhotoAsync uses only Directory and Name
        /// and copies the chosen file unchanged, ignoring the compression, size, cropping and album
        /// options. PickPhotoAsync ignores its options entirely.
        /// </summary>
        class Camera : IMedia
        {
            public Task<bool> Initialize() => Task.FromResult(true);
            public bool IsCameraAvailable => true;
            public bool IsTakePhotoSupported => true;

            // The camera stores the picture as <LocalApplicationData>/Pictures/<Directory>/<Name>, as the options ask.
            public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                var source = await AskFile("Take Photo");
                if (source == null) return null;
                var dir = LocalData.Folder(Path.Combine("Pictures", options?.Directory ?? ""));
                var name = string.IsNullOrEmpty(options?.Name) ? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg" : options.Name;
                var target = Path.Combine(dir, name);
                File.Copy(source, target, true);
                return new MediaFile(target);
            }

            public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            {
                var source = await AskFile("Choose Photo");
                return source == null ? null : new MediaFile(source);
            }

            static async Task<string> AskFile(string title)
            {
                var answer = (await Prompt.Ask("photo", title, "Path of a picture file (empty to cancel)"))?.Trim();
                if (string.IsNullOrEmpty(answer)) return null;
                var path = Path.GetFullPath(answer);
                if (!File.Exists(path)) throw new FileNotFoundException("No such picture file: " + path, path);
                return path;
            }
        }
    }
}
