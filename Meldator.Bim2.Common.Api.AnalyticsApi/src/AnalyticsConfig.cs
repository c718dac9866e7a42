/*
 * Supplies ApiClientBase with the analytics API address of an environment, and with no user agent,
 * credentials, authentication header or extra headers.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Headers;
using Meldator.Bim2.Common.Api.ApiClientBase;
using Meldator.Bim2.Common.SoftwareCommons;

namespace Meldator.Bim2.Common.Api.AnalyticsApi
{
    /// <summary>
    /// Analytics API of an environment
    /// </summary>
    public class AnalyticsConfig : IConfig
    {
        private readonly AppEnvironment environment;

        public AnalyticsConfig(AppEnvironment environment)
        {
            this.environment = environment;
        }

        public string UserAgent => null;

        /// <summary>
        /// Only Production gets the production address; every other environment, Testing included,
        /// uses the staging address.
        /// </summary>
        public Uri ApiUrl => environment == AppEnvironment.Production
            ? new Uri("https://analytics.example/api/v1")
            : new Uri("https://analytics-staging.example/api/v1");

        public NetworkCredential ApiCredentials => null;

        public AuthenticationHeaderValue AuthenticationHeaderValue => null;

        /// <summary>
        /// A new empty dictionary is returned on each read, so entries a caller adds are not kept.
        /// </summary>
        public Dictionary<string, string> Headers => new Dictionary<string, string>();
    }
}
