/*
 * Supplies S3 settings for testing; each property returns a fixed constant on every read, so
 * nothing changes at run time.
 */
using Amazon;
using Meldator.Bim2.Common.Api.S3Storage;

namespace Meldator.Bim2.Common.Views.MainView.ApiConfigs.S3
{
    internal class TestBucketConfig : IS3StorageConfig
    {
        public string KeyId => "YOUR_TEST_ACCESS_KEY_ID";
        public string KeySecret => "YOUR_TEST_SECRET_ACCESS_KEY";
        public string BucketName => "lds-test-bim";
        public RegionEndpoint RegionEndpoint =>RegionEndpoint.EUCentral1;
    }
}
