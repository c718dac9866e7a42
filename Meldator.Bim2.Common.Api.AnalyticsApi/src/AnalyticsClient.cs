/*
 * Sends one analytics event per inserted product to the analytics API of an environment. The
 * constructor hands an AnalyticsConfig for that environment to ApiClientBase. Log posts the
 * reference, product type, project, software and version as one JSON body.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Meldator.Bim2.Common.Api.AnalyticsApi.Api;
using Meldator.Bim2.Common.Api.AnalyticsApi.Data;
using Meldator.Bim2.Common.Api.ConfigurationApi;
using Meldator.Bim2.Common.SoftwareCommons;

namespace Meldator.Bim2.Common.Api.AnalyticsApi
{
    /// <summary>
    /// Analytics Client V1
    /// </summary>
    public class AnalyticsClient : ApiClientBase.ApiClientBase, IAnalyticsClient
    {
        /// <summary>
        /// Analytics Client of the environment
        /// </summary>
        public AnalyticsClient(AppEnvironment environment) : base(new AnalyticsConfig(environment))
        {
        }

        /// <summary>
        /// Records one inserted product
        /// </summary>
        public async Task Log(string reference, string productType, ProjectData projectData, SoftwareType softwareType, string version)
        {
            // OptionsPayload serializes the project as a nested object, so its country goes under
            // project_country. The software type is sent by its enum name, not its number.
            await PostRequest("/events", new OptionsPayload(new Dictionary<string, object>
            {
                ["reference"] = reference,
                ["product_type"] = productType,
                ["project"] = projectData,
                ["software"] = softwareType.ToString(),
                ["version"] = version
            }));
        }
    }
}
