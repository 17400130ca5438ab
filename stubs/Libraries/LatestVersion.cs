// Stand-in for Plugin.LatestVersion: the store's version comes from a setting, the installed one is the app's own version.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.LatestVersion
{
    public static class CrossLatestVersion
    {
        public static ILatestVersion Current { get; } = new LatestVersionImplementation();
    }

    public interface ILatestVersion
    {
        string InstalledVersionNumber { get; }
        Task<bool> IsUsingLatestVersion();
        Task<string> GetLatestVersionNumber();
        Task OpenAppInStore();
    }

    public class LatestVersionImplementation : ILatestVersion
    {
        static int storeOpenings;

        /// <summary>The version the store offers: set by the device or tests, else the setting SELLALOR_STORE_VERSION, else the installed version.</summary>
        public static string StoreVersion { get; set; } = Environment.GetEnvironmentVariable("SELLALOR_STORE_VERSION");

        /// <summary>How often the app opened its store page.</summary>
        public static int StoreOpenings => storeOpenings;

        /// <summary>The app's own version: the version of the assembly that holds the running Application.</summary>
        public string InstalledVersionNumber
        {
            get
            {
                var app = Xamarin.Forms.Application.Current;
                var version = (app != null ? app.GetType() : typeof(LatestVersionImplementation)).Assembly.GetName().Version;
                return version.ToString(3);
            }
        }

        public Task<string> GetLatestVersionNumber()
        {
            var store = StoreVersion;
            return Task.FromResult(string.IsNullOrWhiteSpace(store) ? InstalledVersionNumber : store.Trim());
        }

        public async Task<bool> IsUsingLatestVersion()
        {
            var latest = new Version(await GetLatestVersionNumber());
            return latest <= new Version(InstalledVersionNumber);
        }

        public Task OpenAppInStore()
        {
            Interlocked.Increment(ref storeOpenings);
            return Task.CompletedTask;
        }
    }
}
