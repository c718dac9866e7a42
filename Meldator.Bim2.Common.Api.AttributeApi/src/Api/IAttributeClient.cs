using Meldator.Bim2.Common.Api.AttributeApi.Data;
using Meldator.Bim2.Common.Api.CountrySpecificApi.Data;
using Meldator.Bim2.Common.Models.ProductModel;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Meldator.Bim2.Common.Api.AttributeApi.Api
{
    /// <summary>
    /// Contract for fetching a product's attribute sets, with GUI input and country data supplied
    /// by the caller.
    /// </summary>
    public interface IAttributeClient
    {
        /// <summary>
        /// Retrieve the attributes of the product
        /// </summary>
        /// <param name="product">Product for which the attributes are to be loaded</param>
        /// <param name="guiValues">Values from the gui of the plugin</param>
        /// <param name="countrySpecifics">Country Specific attributes</param>
        /// <returns>AttributeSet including all values</returns>
        Task<IEnumerable<AttributeSet>?> GetAttributes(Product product, IDictionary<string, object?>? guiValues, CountrySpecifics? countrySpecifics);
    }
}
