/*
 * Forwards filter, option and product requests to a connectors client that is built once from the
 * environment, product key and calculation standard. Before each filter or option call, the
 * configured country is added to the request dictionary when the caller gave none. Product lookups
 * pass straight through to the client.
 */
using Meldator.Bim2.Common.Api.ConfigurationApi;
using Meldator.Bim2.Common.Api.ConfigurationApi.Filter;
using Meldator.Bim2.Common.Models.GenericUiModel.Collections;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.Views.ConfigurationView.VirtualBinding;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Meldator.Bim2.Common.Views.MainView.Services
{
    class ConfigurationApiService : IService
    {
        private readonly Api.ConfigurationApi.Api.V2.IConnectorsClient Client;

        private readonly string Country;
        public ConfigurationApiService(string productKey, string calculationStandard, string country, SoftwareCommons.AppEnvironment apiEnvironment)
        {
            this.Client = new ConnectorsClient(
                apiEnvironment,
                productKey,
                calculationStandard
            );
            this.Country = GetCountryCode(country);
        }
        public async Task<IEnumerable<FilterItem>> GetFilter(IDictionary<string, object> options)
        {
            AddKeys(options);

            return await Client.GetFilter(options);
        }

        public async Task<IDictionary<string, IEnumerable<object>>> GetOptions(Dictionary<string, object> values)
        {
            AddKeys(values);

            return await Client.GetOptions(values);
        }

        public async Task<Product> GetProduct(string product_key)
        {
            return await Client.GetProduct(product_key);

        }

        /// <summary>
        /// Takes the part after the first hyphen and upper-cases it, e.g. "de-at" becomes "AT". A
        /// code without a hyphen makes ElementAt throw, so construction fails.
        /// </summary>
        private string GetCountryCode(string code)
        {
            return code.Split(new char[] { '-' }).ElementAt(1).ToUpper();
        }
        /// <summary>
        /// Mutates the caller's dictionary and never overwrites an entry, so a country the caller
        /// supplied takes precedence.
        /// </summary>
        private void AddKeys(IDictionary<string, object> options)
        {
            if (!options.ContainsKey("country"))
            {
                options.Add("country", Country);
            }
        }
    }
}
