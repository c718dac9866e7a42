/*
 * Supplies fixed connection settings for the selector client: a constant service URL, bearer-token
 * authentication, and no basic credentials or extra headers. Each getter builds a new object on
 * every read. The user agent embeds the current Windows account name.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Principal;

namespace Meldator.Bim2.Common.Api.HitSelectorApi
{
    public class HitSelectorConfig : ApiClientBase.IConfig
    {
        private const string BEARER_TOKEN = "<BEARER_TOKEN>";

        public string UserAgent
        {
            get => "Allplan BIM II Meldator Plugin; Username: " + WindowsIdentity.GetCurrent().Name;
        }

        public Uri ApiUrl
        {
            get => new Uri("https://selector-service.example/api/v2/connectors");
        }

        public NetworkCredential ApiCredentials
        {
            get => null;
        }

        public AuthenticationHeaderValue AuthenticationHeaderValue
        {
            get => new AuthenticationHeaderValue("Bearer", BEARER_TOKEN);
        }

        public Dictionary<string, string> Headers
        {
            get => new Dictionary<string, string>();
        }
    }
}
