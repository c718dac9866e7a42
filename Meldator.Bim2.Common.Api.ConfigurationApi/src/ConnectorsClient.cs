/*
 * Calls the configuration API's connectors endpoint for one product key and calculation standard.
 * GetFilter and GetOptions POST the caller's selected options, with the key and standard merged in
 * by CreatePayload. GetProduct and GetMultiPartProduct GET by reference, with the reference in the
 * path. Json.NET deserializes each reply string into the model types.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Meldator.Bim2.Common.Api.ConfigurationApi.Api.V2;
using Meldator.Bim2.Common.Api.ConfigurationApi.Filter;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.SoftwareCommons;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Api.ConfigurationApi
{
    /// <summary>
    /// Connectors client of the configuration API: options and filter of a product key and
    /// calculation standard, products and multi-part solutions by reference
    /// </summary>
    public class ConnectorsClient : ApiClientBase.ApiClientBase, IConnectorsClient
    {
        private const string OPTIONS_URL = "/options";
        private const string FILTER_URL = "/filter";
        /// <summary>
        /// A reference "R1" gives "/R1" here and "/solutions/R1" for a solution.
        /// </summary>
        private string PRODUCT_URL(string reference) => $"/{reference}";
        private string SOLUTION_URL(string reference) => $"/solutions/{reference}";

        private readonly string productKey;
        private readonly string calculationStandard;

        public ConnectorsClient(AppEnvironment environment, string productKey, string calculationStandard) : base(new ConnectorsConfig(environment))
        {
            this.productKey = productKey;
            this.calculationStandard = calculationStandard;
        }

        public async Task<IEnumerable<FilterItem>> GetFilter(IDictionary<string, object> options)
        {
            string result = await PostRequest(FILTER_URL, CreatePayload(options));
            return JsonConvert.DeserializeObject<IEnumerable<FilterItem>>(result);
        }

        public async Task<IDictionary<string, IEnumerable<object>>> GetOptions(IDictionary<string, object> options)
        {
            string result = await PostRequest(OPTIONS_URL, CreatePayload(options));
            // The reply is read as lists and then copied into a new dictionary whose values are
            // typed as IEnumerable<object>. The copy is needed because a Dictionary<string,
            // List<object>> can't be returned as IDictionary<string, IEnumerable<object>>
            // directly.
            return JsonConvert.DeserializeObject<Dictionary<string, List<object>>>(result)
                .ToDictionary(x => x.Key, x => (IEnumerable<object>)x.Value);
        }

        public async Task<Product> GetProduct(string reference)
        {
            string result = await GetRequest(PRODUCT_URL(reference));
            return JsonConvert.DeserializeObject<Product>(result);
        }

        public async Task<Solution> GetMultiPartProduct(string reference)
        {
            string result = await GetRequest(SOLUTION_URL(reference));
            return JsonConvert.DeserializeObject<Solution>(result);
        }

        /// <summary>
        /// The selected options with the client's product key and calculation standard
        /// </summary>
        private OptionsPayload CreatePayload(IDictionary<string, object> options)
        {
            // Copies the caller's dictionary, so the caller's dictionary is left unchanged, and a
            // null dictionary throws here. The two keys are set after the copy, so they replace
            // any product_key or calculation_standard the caller passed. For example,
            // {"product_key": "x", "size": 10} is sent with size 10 and the client's own key.
            var body = new Dictionary<string, object>(options)
            {
                ["product_key"] = productKey,
                ["calculation_standard"] = calculationStandard
            };
            return new OptionsPayload(body);
        }
    }
}
