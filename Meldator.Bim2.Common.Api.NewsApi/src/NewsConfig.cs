using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Headers;
using Meldator.Bim2.Common.Api.ApiClientBase;

namespace Meldator.Bim2.Common.Api.NewsApi
{
    /// <summary>
    /// News API
    /// </summary>
    public class NewsConfig : IConfig
    {
        /// <summary>
        /// The Client Identifier
        /// </summary>
        public string UserAgent => null;

        /// <summary>
        /// The Url to query the API
        /// </summary>
        public Uri ApiUrl => new Uri("https://news-portal.example");

        /// <summary>
        /// The Client Credentials
        /// </summary>
        public NetworkCredential ApiCredentials => null;

        /// <summary>
        /// The Authorization Header Value
        /// </summary>
        public AuthenticationHeaderValue AuthenticationHeaderValue => null;

        /// <summary>
        /// Headers
        /// </summary>
        public Dictionary<string, string> Headers => new Dictionary<string, string>();
    }
}
