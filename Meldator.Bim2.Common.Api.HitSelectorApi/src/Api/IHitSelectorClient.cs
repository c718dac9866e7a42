/*
 * Declares the HIT selector's calls. Two of them get filter items and the option values still open
 * for a set of selected options. The third gets a product by product key together with the
 * country's specifics.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Meldator.Bim2.Common.Api.ConfigurationApi.Filter;
using Meldator.Bim2.Common.Api.CountrySpecificApi.Data;
using Meldator.Bim2.Common.Models.ProductModel;

namespace Meldator.Bim2.Common.Api.HitSelectorApi.Api
{
    /// <summary>
    /// The HIT selector's connectors: options, filter and products by reference
    /// </summary>
    public interface IHitSelectorClient
    {
        Task<IEnumerable<FilterItem>> GetFilter(IDictionary<string, object> options);

        Task<IDictionary<string, IEnumerable<object>>> GetOptions(IDictionary<string, object> options);

        /// <summary>
        /// Unlike the connectors client, a product is requested by product key together with
        /// CountrySpecifics, not by reference alone.
        /// </summary>
        Task<Product> GetProduct(string product_key, CountrySpecifics countrySpecifics);
    }
}
