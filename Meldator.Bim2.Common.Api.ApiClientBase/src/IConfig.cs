/*
 * Supplies the settings ApiClientBase reads at construction: the URL, split into base address and
 * path prefix, plus the credentials, the authorization header and extra default headers.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Meldator.Bim2.Common.Api.ApiClientBase
{
    public interface IConfig
    {
        string UserAgent { get; }
        Uri ApiUrl { get; }

        NetworkCredential ApiCredentials { get; }
        AuthenticationHeaderValue AuthenticationHeaderValue { get; }
        Dictionary<string, string> Headers { get; }
    }
}
