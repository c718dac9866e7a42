/*
 * Supplies the S3 storage settings for production as fixed constants returned by expression-bodied
 * properties.
 */
using Amazon;
using Meldator.Bim2.Common.Api.S3Storage;

namespace Meldator.Bim2.Common.Views.MainView.ApiConfigs.S3
{
    internal class ProductionBucketConfig : IS3StorageConfig
    {
        public string KeyId => "YOUR_PRODUCTION_ACCESS_KEY_ID";
        public string KeySecret => "YOUR_PRODUCTION_SECRET_ACCESS_KEY";
        public string BucketName => "lds-prod-bim";
        /// <summary>
        /// Region matches the staging and test configs.
        /// </summary>
        public RegionEndpoint RegionEndpoint => RegionEndpoint.EUCentral1;
    }
}
