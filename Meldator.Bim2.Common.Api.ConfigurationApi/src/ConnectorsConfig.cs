/*
 * Supplies ApiClientBase with the configuration API's connectors address of an environment, and
 * with no user agent, credentials, authentication header or extra headers.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Headers;
using Meldator.Bim2.Common.Api.ApiClientBase;
using Meldator.Bim2.Common.SoftwareCommons;

namespace Meldator.Bim2.Common.Api.ConfigurationApi
{
    /// <summary>
    /// The configuration API of an environment
    /// </summary>
    public class ConnectorsConfig : IConfig
    {
        private readonly AppEnvironment environment;

        public ConnectorsConfig(AppEnvironment environment)
        {
            this.environment = environment;
        }

        public string UserAgent => null;

        public Uri ApiUrl
        {
            get
            {
                // Staging and Testing each have their own host. Every other value, Production
                // included, falls through to the default address.
                switch (environment)
                {
                    case AppEnvironment.Staging:
                        return new Uri("https://configuration-api-staging.example/api/v2/connectors");
                    case AppEnvironment.Testing:
                        return new Uri("https://configuration-api-test.example/api/v2/connectors");
                    default:
                        return new Uri("https://configuration-api.example/api/v2/connectors");
                }
            }
        }

        public NetworkCredential ApiCredentials => null;

        public AuthenticationHeaderValue AuthenticationHeaderValue => null;

        /// <summary>
        /// A new empty dictionary is returned on each read, so entries a caller adds are not kept.
        /// </summary>
        public Dictionary<string, string> Headers => new Dictionary<string, string>();
    }
}
