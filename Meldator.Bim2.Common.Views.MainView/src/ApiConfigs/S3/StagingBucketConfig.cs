/*
 * Supplies S3 storage settings for staging, differing from the production and test configs only in
 * credential values and bucket name.
 */
using Amazon;
using Meldator.Bim2.Common.Api.S3Storage;

namespace Meldator.Bim2.Common.Views.MainView.ApiConfigs.S3
{
    internal class StagingBucketConfig : IS3StorageConfig
    {
        public string KeyId => "YOUR_STAGING_ACCESS_KEY_ID";
        public string KeySecret => "YOUR_STAGING_SECRET_ACCESS_KEY";
        public string BucketName => "lds-stage-bim";
        public RegionEndpoint RegionEndpoint => RegionEndpoint.EUCentral1;
    }
}
