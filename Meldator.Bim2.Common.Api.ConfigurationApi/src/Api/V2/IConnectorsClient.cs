using System.Collections.Generic;
using System.Threading.Tasks;
using Meldator.Bim2.Common.Api.ConfigurationApi.Filter;
using Meldator.Bim2.Common.Models.ProductModel;

namespace Meldator.Bim2.Common.Api.ConfigurationApi.Api.V2
{
    /// <summary>
    /// The connectors of one product key and calculation standard in the configuration API
    /// </summary>
    public interface IConnectorsClient
    {
        /// <summary>
        /// Gets the items that match the selected options
        /// </summary>
        Task<IEnumerable<FilterItem>> GetFilter(IDictionary<string, object> options);

        /// <summary>
        /// Gets the option values still open for the selected options
        /// </summary>
        Task<IDictionary<string, IEnumerable<object>>> GetOptions(IDictionary<string, object> options);

        /// <summary>
        /// Gets the product of a reference
        /// </summary>
        Task<Product> GetProduct(string reference);

        /// <summary>
        /// Gets the multi-part solution of a reference
        /// </summary>
        Task<Solution> GetMultiPartProduct(string reference);
    }
}
