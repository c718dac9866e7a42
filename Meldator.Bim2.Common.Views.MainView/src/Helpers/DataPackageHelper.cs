using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Meldator.Bim2.Common.Api.S3Storage;
using Meldator.Bim2.Common.Api.S3Storage.Api;
using Meldator.Bim2.Common.SoftwareCommons;
using Meldator.Bim2.Common.Views.MainView.ApiConfigs.S3;

namespace Meldator.Bim2.Common.Views.MainView.Helpers
{
    internal static class DataPackageHelper
    {
        /// <summary>
        /// The bucket of the settings' S3 environment.
        /// </summary>
        internal static IS3StorageConfig GetBucketConfig(AppEnvironment environment)
        {
            switch (environment)
            {
                case AppEnvironment.Staging:
                    return new StagingBucketConfig();
                case AppEnvironment.Testing:
                    return new TestBucketConfig();
                default:
                    return new ProductionBucketConfig();
            }
        }

        private static string VersionFile => Path.Combine(FileHelper.PluginFolder, "data.version");

        /// <summary>
        /// Downloads the data package and unzips it into FileHelper.DataFolder when the stored
        /// version differs from the one unzipped last or the folder is missing; returns whether it did.
        /// </summary>
        internal static async Task<bool> Update(IPluginDataClient client)
        {
            var version = await client.GetVersion();
            if (Directory.Exists(FileHelper.DataFolder) && File.Exists(VersionFile) && File.ReadAllText(VersionFile) == version)
            {
                return false;
            }

            var zip = Path.Combine(FileHelper.PluginFolder, "data.zip");
            await client.SaveTo(zip);
            if (Directory.Exists(FileHelper.DataFolder))
            {
                Directory.Delete(FileHelper.DataFolder, true);
            }
            ZipFile.ExtractToDirectory(zip, FileHelper.DataFolder);
            File.Delete(zip);

            File.WriteAllText(VersionFile, version);
            return true;
        }
    }
}
