/*
 * Sends GET and POST requests through one shared HttpClient built from an IConfig, and turns any
 * non-success response into a RequestFailedException carrying the response body. The constructor
 * first sets process-wide ServicePointManager rules for certificates and TLS versions. It then
 * builds the handler and the client, skipping any config member that throws
 * NotImplementedException. Each request path is appended to the path part of the configured URL,
 * and every call shares one CancellationTokenSource. Dispose cancels that source before releasing
 * the client, the handler and the source itself.
 */
using Meldator.Bim2.Common.Api.ApiClientBase.Exceptions;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;

namespace Meldator.Bim2.Common.Api.ApiClientBase
{
    public class ApiClientBase
    {
        private readonly HttpClientHandler clientHandler;
        private readonly HttpClient httpClient;
        private readonly IConfig config;
        private CancellationTokenSource cancellationTokenSource;

        private readonly string addressPrefix;
        private bool disposed = false;

        public ApiClientBase(IConfig config)
        {
            this.config = config;
            // ServicePointManager settings are static, so they apply to the whole process and not
            // just this client; only certificates with no SSL policy errors are accepted.
            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errors) => { return errors == SslPolicyErrors.None; };
            ServicePointManager.SecurityProtocol =
                SecurityProtocolType.Tls |
                SecurityProtocolType.Tls11 |
                SecurityProtocolType.Tls12;

            cancellationTokenSource = new CancellationTokenSource();
            this.clientHandler = new HttpClientHandler();
            this.clientHandler.Proxy = WebRequest.GetSystemWebProxy();
            // An IConfig that throws NotImplementedException for a member leaves that handler or
            // header setting at its default instead of failing construction.
            try
            {
                this.clientHandler.Credentials = this.config.ApiCredentials;
                this.clientHandler.PreAuthenticate = true;
            }
            catch (NotImplementedException)
            {
            }

            // Only the scheme and authority become the base address, with a two-minute timeout;
            // the URL's path is kept separately in addressPrefix.
            this.httpClient = new HttpClient(this.clientHandler)
            {
                BaseAddress = new Uri($"{config.ApiUrl.Scheme}://{config.ApiUrl.Authority}"),
                Timeout = new TimeSpan(0, 0, 2, 0)
            };
            addressPrefix = config.ApiUrl.LocalPath;
            try
            {
                foreach (var header in config.Headers)
                {
                    this.httpClient.DefaultRequestHeaders.Add(header.Key, header.Value);
                }
            }
            catch (NotImplementedException)
            {
            }
            try
            {
                httpClient.DefaultRequestHeaders.Authorization = config.AuthenticationHeaderValue;
            }
            catch (NotImplementedException)
            {
            }
        }

        private string CreateUrl(string url)
        {
            return $"{this.addressPrefix}{url}";
        }

        /// <summary>
        /// Buffers the whole body into a MemoryStream rewound to position 0, so the returned stream
        /// stays readable after the response is disposed; the caller owns it.
        /// </summary>
        protected virtual async Task<Stream> GetStreamAsync(string url)
        {
            using (HttpResponseMessage response = await this.httpClient.GetAsync(CreateUrl(url), cancellationTokenSource.Token))
            {
                if (!response.IsSuccessStatusCode)
                {
                    string errorMessage = await response.Content.ReadAsStringAsync();
                    throw new RequestFailedException(new Uri(this.config.ApiUrl?.ToString() + url), response.StatusCode, errorMessage);
                }

                var result = await response.Content.ReadAsStreamAsync();
                MemoryStream memory = new MemoryStream();
                await result.CopyToAsync(memory);
                memory.Seek(0, SeekOrigin.Begin);
                return memory;
            }
        }

        protected virtual async Task<string> GetRequest(string url)
        {
            using (HttpResponseMessage response = await this.httpClient.GetAsync(CreateUrl(url), cancellationTokenSource.Token))
            {
                if (!response.IsSuccessStatusCode)
                {
                    string errorMessage = await response.Content.ReadAsStringAsync();
                    throw new RequestFailedException(new Uri(this.config.ApiUrl?.ToString() + url), response.StatusCode, errorMessage);
                }
                return await response.Content.ReadAsStringAsync();
            }
        }

        protected virtual async Task<string> PostRequest(string url, IPayload payload)
        {
            // GetHttpContent is called once per request, so each post gets content built by the
            // payload at that moment.
            using (HttpResponseMessage response = await this.httpClient.PostAsync(CreateUrl(url), payload.GetHttpContent(), cancellationTokenSource.Token))
            {
                if (!response.IsSuccessStatusCode)
                {
                    string errorMessage = await response.Content.ReadAsStringAsync();
                    throw new RequestFailedException(new Uri(this.config.ApiUrl?.ToString() + url), response.StatusCode, errorMessage);
                }
                return await response.Content.ReadAsStringAsync();
            }
        }

        protected virtual async Task<Stream> PostStreamAsync(string url, IPayload payload)
        {
            using (HttpResponseMessage response = await this.httpClient.PostAsync(CreateUrl(url), payload.GetHttpContent(), cancellationTokenSource.Token))
            {
                if (!response.IsSuccessStatusCode)
                {
                    string errorMessage = await response.Content.ReadAsStringAsync();
                    throw new RequestFailedException(new Uri(this.config.ApiUrl?.ToString() + url), response.StatusCode, errorMessage);
                }
                var result = await response.Content.ReadAsStreamAsync();
                MemoryStream memory = new MemoryStream();
                await result.CopyToAsync(memory);
                memory.Seek(0, SeekOrigin.Begin);
                return memory;
            }
        }

        /// <summary>
        /// Cancelling first makes pending requests on the shared token end with cancellation before
        /// the client is disposed; the flag makes repeat calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;

            this.cancellationTokenSource.Cancel();
            this.httpClient.Dispose();
            this.clientHandler.Dispose();
            this.cancellationTokenSource.Dispose();
            disposed = true;
        }
    }
}
