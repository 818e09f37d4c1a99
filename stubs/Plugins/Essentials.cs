// Stand-in for Xamarin.Essentials: Preferences (kept as a JSON object in <LocalApplicationData>/preferences.json),
// SecureStorage (the keystore, in its own securestorage.json), VersionTracking and DeviceDisplay (plain values of this
// build and a general-size phone), Permissions (all granted).
using System;
using System.Threading.Tasks;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object gate = new object();

        static string FilePath => Path.Combine(LocalData.Folder(""), "preferences.json");

        static JObject Load(string path) => File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();

        static T Read<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                var token = Load(FilePath)[key];
                if (token == null || token.Type == JTokenType.Null) return defaultValue;
                try { return token.ToObject<T>(); }
                catch (Exception) { return defaultValue; }
            }
        }

        static void Write(string key, JToken value)
        {
            lock (gate)
            {
                var path = FilePath;
                var all = Load(path);
                if (value == null) all.Remove(key); else all[key] = value;
                File.WriteAllText(path, all.ToString());
            }
        }

        public static string Get(string key, string defaultValue) => Read(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue);
        public static long Get(string key, long defaultValue) => Read(key, defaultValue);

        // Setting a null string removes the key.
        public static void Set(string key, string value) => Write(key, value == null ? null : new JValue(value));
        public static void Set(string key, bool value) => Write(key, new JValue(value));
        public static void Set(string key, int value) => Write(key, new JValue(value));
        public static void Set(string key, long value) => Write(key, new JValue(value));

        public static void Clear()
        {
            lock (gate) File.WriteAllText(FilePath, "{}");
        }
    }

    // Stand-in for SecureStorage: the phone's keystore, kept as a JSON object in <LocalApplicationData>/securestorage.json,
    // apart from the preferences. As the real one, it answers null for a key never set and refuses a null value.
    public static class SecureStorage
    {
        static readonly object gate = new object();

        static string FilePath => Path.Combine(LocalData.Folder(""), "securestorage.json");

        static JObject Load(string path) => File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();

        public static Task<string> GetAsync(string key)
        {
            lock (gate) return Task.FromResult((string)Load(FilePath)[key]);
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            lock (gate)
            {
                var path = FilePath;
                var all = Load(path);
                all[key] = value;
                File.WriteAllText(path, all.ToString());
            }
            return Task.CompletedTask;
        }
    }

    public static class VersionTracking
    {
        /// <summary>
        /// These are fixed values, unlike VersionTracking, which reads the installed app's version
        /// and build.
        /// </summary>
        public static string CurrentVersion => "1.0";
        public static string CurrentBuild => "1";
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height) { Width = width; Height = height; }
        public double Width { get; }
        public double Height { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// This is a fixed size, unlike DeviceDisplay, which reads the real screen and also gives
        /// density, orientation and rotation.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340);
    }

    // the phone's user has allowed every permission the app asks for
    public static class Permissions
    {
        public abstract class BasePermission { }
        public class Camera : BasePermission { }
        public class StorageRead : BasePermission { }
        public class StorageWrite : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<T>() where T : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
        public static Task<PermissionStatus> RequestAsync<T>() where T : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
    }

    /// <summary>
    /// This stub has only two values, unlike Xamarin.Essentials, whose enum starts with Unknown and
    /// also has Disabled and Restricted.
    /// </summary>
    public enum PermissionStatus { Denied, Granted }

    // The phone's app-data folder (or a folder in it), created if missing. Looked up on each call, so that a folder
    // changed through XDG_DATA_HOME takes effect. Shared by the plug-ins that store files.
    static class LocalData
    {
        internal static string Folder(string sub)
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolderOption.DoNotVerify), sub);
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
