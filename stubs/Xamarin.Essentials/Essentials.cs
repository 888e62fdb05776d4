// Stand-in for Xamarin.Essentials (package Xamarin.Essentials): the phone's services, headless.
// Preferences live in a file in the user's local application-data folder; Permissions answer Granted; Geolocation gives the
// position in DEVICE_LOCATION ("latitude,longitude") and none when it is unset; MediaPicker picks the photo file named by
// DEVICE_PHOTO and none when it is unset; AppInfo.VersionString is the running program's version.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString => (Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0)).ToString();
    }

    /// <summary>
    /// Values live in a file that is read whole on every Get and rewritten on every Set;
    /// Xamarin.Essentials uses the platform's own store instead.
    /// </summary>
    public static class Preferences
    {
        static readonly object gate = new object();

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            Assembly.GetEntryAssembly()?.GetName().Name ?? "app", "preferences");

        public static string Get(string key, string defaultValue)
        {
            lock (gate)
                return Read().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void Set(string key, string value)
        {
            lock (gate)
            {
                var values = Read();
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                // A null value is stored as an empty string, so Get then returns empty and not the
                // default; Xamarin.Essentials removes the key on null.
                File.WriteAllLines(FilePath, values.Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value ?? "")));
            }
        }

        static Dictionary<string, string> Read() =>
            !File.Exists(FilePath) ? new Dictionary<string, string>() : File.ReadAllLines(FilePath).Select(line => line.Split('='))
                .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => Uri.UnescapeDataString(pair[1]));
    }

    /// <summary>
    /// Granted is this stub's only status; Xamarin.Essentials also has Unknown, Denied, Disabled
    /// and Restricted.
    /// </summary>
    public enum PermissionStatus { Granted }

    public static class Permissions
    {
        public abstract class BasePermission { }
        public class LocationWhenInUse : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
    }

    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class GeolocationRequest
    {
        /// <summary>
        /// The accuracy is ignored here.
        /// </summary>
        public GeolocationRequest(GeolocationAccuracy accuracy) { }
    }

    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Accuracy { get; set; }
        public double? Altitude { get; set; }
        public double? Course { get; set; }
        public double? Speed { get; set; }
        public DateTimeOffset Timestamp { get; set; }
        public bool IsFromMockProvider { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            var position = Environment.GetEnvironmentVariable("DEVICE_LOCATION");
            if (string.IsNullOrWhiteSpace(position))
                return Task.FromResult<Location>(null);
            var parts = position.Split(',');
            return Task.FromResult(new Location
            {
                Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture),
                Timestamp = DateTimeOffset.UtcNow
            });
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    public class FileResult
    {
        public FileResult(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class MediaPicker
    {
        public static Task<FileResult> PickPhotoAsync()
        {
            var photo = Environment.GetEnvironmentVariable("DEVICE_PHOTO");
            return Task.FromResult(string.IsNullOrWhiteSpace(photo) ? null : new FileResult(photo));
        }
    }
}
