/*
 * Serves filter, option and product requests through a hit selector client instead of the
 * connectors API. The constructor stores the product key, the upper-cased country part of the
 * culture code, the source configuration and the country specifics. AddKeys uses the first three
 * to fill missing request keys before each filter or option call. GetProduct hands the country
 * specifics to the client along with the key.
 */
using Meldator.Bim2.Common.Api.CountrySpecificApi.Data;
using Meldator.Bim2.Common.Api.HitSelectorApi;
using Meldator.Bim2.Common.Api.HitSelectorApi.Api;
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
    class HitSelectorService : IService
    {
        private readonly IHitSelectorClient Client;

        private readonly string ProductKey;
        private readonly string Country;
        private readonly HitSelectorSource SourceConfig;
        private readonly CountrySpecifics CountrySpecifics;
        public HitSelectorService(string productKey, string country, HitSelectorSource sourceConfig, CountrySpecifics countrySpecifics)
        {
            this.Client = new HitSelectorClient(
                new HitSelectorConfig()
            );

            this.ProductKey = productKey;
            this.Country = GetCountryCode(country);
            this.SourceConfig = sourceConfig;
            CountrySpecifics = countrySpecifics;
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
            return await Client.GetProduct(product_key, CountrySpecifics);

        }

        /// <summary>
        /// Returns the second hyphen-separated part upper-cased, e.g. "en-gb" gives "GB"; input
        /// without a hyphen throws.
        /// </summary>
        private string GetCountryCode(string code)
        {
            return code.Split(new char[] { '-' }).ElementAt(1).ToUpper();
        }
        /// <summary>
        /// Adds only absent keys, so caller values win: country, type from the product key, a fixed
        /// calculation standard, and date from the source configuration's version.
        /// </summary>
        private void AddKeys(IDictionary<string, object> options)
        {
            if (!options.ContainsKey("country"))
            {
                options.Add("country", Country);
            }
            if (!options.ContainsKey("type"))
            {
                options.Add("type", ProductKey);
            }
            if (!options.ContainsKey("calculation_standard"))
            {
                // This calculation standard is a fixed literal, not taken from a constructor
                // argument as in the connectors-based services.
                options.Add("calculation_standard", "din-1045-1");
            }
            if (!options.ContainsKey("date"))
            {
                options.Add("date", SourceConfig.Version);
            }
        }
    }
}
