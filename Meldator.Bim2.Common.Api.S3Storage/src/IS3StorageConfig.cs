/*
 * Access key pair, bucket name and region read each time the S3 client connects to the plugin-data
 * bucket.
 */
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Meldator.Bim2.Common.Api.S3Storage.Api;
using Meldator.Bim2.Common.Api.S3Storage.Exceptions;

namespace Meldator.Bim2.Common.Api.S3Storage
{
    public interface IS3StorageConfig
    {
        string KeyId { get; }
        string KeySecret { get; }
        string BucketName { get; }
        RegionEndpoint RegionEndpoint { get; }
    }
}
