/*
 * Builds composite products made of several parts. Filter and option requests behave as in the
 * single-product connectors service, with the country added when missing. GetProduct loads the
 * multi-part solution and fetches each referenced element as its own product. It then applies the
 * solution-level and element-level point overrides to that product and wraps all parts in one
 * parent product, which carries the solution's general data and insertion point.
 */
using Meldator.Bim2.Common.Api.ConfigurationApi;
using Meldator.Bim2.Common.Api.ConfigurationApi.Api.V2;
using Meldator.Bim2.Common.Api.ConfigurationApi.Filter;
using Meldator.Bim.Common.Functions.LogFunctions;
using Meldator.Bim2.Common.Framework.MeldatorConverters;
using Meldator.Bim2.Common.Models.GenericUiModel.Collections;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.Models.ProductModel.Bim;
using Meldator.Bim2.Common.Views.ConfigurationView.VirtualBinding;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Meldator.Bim2.Common.Views.MainView.Services
{
    public class MultiPartSelectorService : IService
    {
        private readonly IConnectorsClient Client;

        private readonly string Country;
        public MultiPartSelectorService(string productKey, string calculationStandard, string country, SoftwareCommons.AppEnvironment apiEnvironment)
        {
            Client = new ConnectorsClient(
                apiEnvironment,
                productKey,
                calculationStandard
            );

            Country = GetCountryCode(country);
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
            var products = new List<Product>();

            var solution = await Client.GetMultiPartProduct(product_key);
            // Elements are awaited one after another in the solution's order, and the products
            // list keeps that order.
            foreach (var element in solution.Elements)
            {
                var product = await Client.GetProduct(element.Reference);
                // An element origin replaces the product's own origin only when it is non-null.
                product.Bim.Origin = element.Origin ?? product.Bim.Origin;
                
                // A solution override needs both the flag and a non-null value; with the flag set
                // but the value null, the product keeps its own chaining point or measurement
                // points.
                if (solution.OverrideChainingPoint)
                {
                    if (solution.ChainingPoint != null)
                    {
                        product.Bim.ChainingPoint = solution.ChainingPoint;
                    }
                }

                if (solution.OverrideMeasurementPoint)
                {
                    if (solution.MeasurementPoints != null)
                    {
                        product.Bim.MeasurementPoints = solution.MeasurementPoints.ToList();
                    }
                }

                // The element's default point is applied the same way: the flag must be set and
                // the value must be non-null.
                if (element.OverrideDefaultPoint)
                {
                    if (element.DefaultPoint != null)
                    {
                        product.Bim.InsertionPoint.AvailablePoints.DefaultPoint = element.DefaultPoint;
                    }

                }

                // Runs after all overrides, so it works on the element's final insertion point
                // data.
                InsertionPointHelper.SetDefaultInsertionPoint(product.Bim.InsertionPoint);
                products.Add(product);
            }

            // The parent gets a fresh BimModel holding only the solution's insertion point. Its
            // ProductKey is the multi-part key passed in, not any element reference.
            return new Product
            {
                General = solution.General,
                Bim = new BimModel { InsertionPoint = solution.InsertionPoint },
                Products = products,
                ProductKey = product_key
            };

        }

        private string GetCountryCode(string code)
        {
            return code.Split(new char[] { '-' }).ElementAt(1).ToUpper();
        }
        private void AddKeys(IDictionary<string, object> options)
        {
            if (!options.ContainsKey("country"))
            {
                options.Add("country", Country);
            }

        }
    }
}
