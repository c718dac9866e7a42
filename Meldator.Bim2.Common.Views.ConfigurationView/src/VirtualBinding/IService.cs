using System.Collections.Generic;
using System.Threading.Tasks;
using Meldator.Bim2.Common.Api.ConfigurationApi.Filter;
using Meldator.Bim2.Common.Models.ProductModel;

namespace Meldator.Bim2.Common.Views.ConfigurationView.VirtualBinding
{
    /// <summary>
    /// A product service the configuration rows are bound to: the option values still open for a
    /// selection, the products matching it, and a product by reference.
    /// </summary>
    public interface IService
    {
        Task<IEnumerable<FilterItem>> GetFilter(IDictionary<string, object> options);

        Task<IDictionary<string, IEnumerable<object>>> GetOptions(Dictionary<string, object> values);

        Task<Product> GetProduct(string product_key);
    }
}
