/*
 * Wraps a dictionary of options as an IPayload. Json.NET serializes the dictionary both for the
 * payload id and for the UTF-8 application/json body.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Meldator.Bim2.Common.Api.ApiClientBase;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Api.ConfigurationApi
{
    /// <summary>
    /// The selected options sent as a JSON body
    /// </summary>
    public class OptionsPayload : IPayload
    {
        /// <summary>
        /// Only the reference is stored, so entries changed after construction show up in later
        /// serializations.
        /// </summary>
        private readonly IDictionary<string, object> options;

        public OptionsPayload(IDictionary<string, object> options)
        {
            this.options = options;
        }

        /// <summary>
        /// The id is the JSON text itself, so payloads whose entries enumerate in the same order
        /// get the same id.
        /// </summary>
        public string GetPayloadId() => JsonConvert.SerializeObject(options);

        public HttpContent GetHttpContent() => new StringContent(GetPayloadId(), Encoding.UTF8, "application/json");
    }
}
