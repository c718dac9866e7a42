/*
 * Declares an internal class whose only member is an empty constructor.
 */
using Meldator.Bim2.Common.Models.ProductModel;

namespace Meldator.Bim2.Common.GeometryParser
{
    internal class ProductHelper
    {
        public ProductHelper()
        {
        }
    }
}
