/*
 * Reads and downloads one zip object from an S3 bucket, chosen by the plugin's major version. Each
 * public call builds a new AmazonS3Client from the injected config's credentials and region and
 * disposes it when the call ends, so calls share only the config and version. GetVersion returns
 * the S3 version ID of that object, and SaveTo streams its content into a local file.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Meldator.Bim2.Common.Api.S3Storage.Api;
using Meldator.Bim2.Common.Api.S3Storage.Exceptions;

namespace Meldator.Bim2.Common.Api.S3Storage
{
    public class S3StorageClient : IPluginDataClient
    {
        private readonly IS3StorageConfig Config;
        /// <summary>
        /// Only the major component feeds the object key, so versions 3.0 and 3.9 read the same
        /// file.
        /// </summary>
        private readonly Version _pluginVersion;

        /// <summary>
        /// Example: plugin version 3.2.1 gives "Meldator_BIM_plugin_data_V3.zip".
        /// </summary>
        private string GetFileKey() => $"Meldator_BIM_plugin_data_V{_pluginVersion.Major}.zip";

        public S3StorageClient(IS3StorageConfig config, Version pluginVersion)
        {
            Config = config;
            _pluginVersion = pluginVersion;
        }

        public async Task<string> GetVersion()
        {
            using (var client = new AmazonS3Client(Config.KeyId, Config.KeySecret, GetS3Config())) {

                // The prefix also matches longer keys that start with the file name, hence the
                // exact-key check below.
                var request = new ListVersionsRequest {
                    BucketName = Config.BucketName,
                    Prefix = GetFileKey()
                };

                var response = await client.ListVersionsAsync(request);

                foreach (var version in response.Versions)
                {
                    if (version.Key != GetFileKey())
                        continue;

                    // Returns the first matching entry in the response; if nothing matches, the
                    // loop ends and the exception below is thrown.
                    return version.VersionId;
                }
            }

            throw new StorageNotFoundException();
        }

        public async Task SaveTo(string savePath)
        {
            using (var client = new AmazonS3Client(Config.KeyId, Config.KeySecret, GetS3Config())) {

                if (!Directory.Exists(new FileInfo(savePath).DirectoryName))
                {
                    Directory.CreateDirectory(new FileInfo(savePath).DirectoryName);
                }

                // File.Create overwrites any existing file at savePath before the download starts.
                using (var fileStream = File.Create(savePath))
                {
                    var getObjectRequest = new GetObjectRequest {
                        BucketName = Config.BucketName,
                        Key = GetFileKey()
                    };

                    using (var response = await client.GetObjectAsync(getObjectRequest))
                    {
                        await response.ResponseStream.CopyToAsync(fileStream);
                    }
                }
            }
        }

        private AmazonS3Config GetS3Config()
        {
            return new AmazonS3Config
            {
                RegionEndpoint = Config.RegionEndpoint
            };
        }
    }
}
