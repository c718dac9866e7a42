/*
 * Fetches plugin_updates.json through the file-client base and turns its text into a PluginUpdate
 * with Json.NET.
 */
using Meldator.Bim2.Common.Api.ApiClientBase;
using System;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Threading.Tasks;
using Meldator.Bim2.Common.Api.UpdateApi.Api;
using Meldator.Bim2.Common.Api.FileClientBase;
using Meldator.Bim2.Common.Api.UpdateApi.Models;

namespace Meldator.Bim2.Common.Api.UpdateApi
{
    public class PluginUpdateClient : FileClientBase.FileClientBase, IUpdateClient
    {
        /// <summary>
        /// Both arguments are passed unchanged to the base constructor.
        /// </summary>
        public PluginUpdateClient(string staticPath, string password) : base(staticPath, password)
        {
        }

        public async Task<PluginUpdate> GetPluginUpdates()
        {
            var content = await GetFileContent("plugin_updates.json", false, true);
            // Properties without a JsonProperty name are matched case-insensitively, so a JSON
            // "version" key fills Version.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<PluginUpdate>(content);
        }
    }
}
