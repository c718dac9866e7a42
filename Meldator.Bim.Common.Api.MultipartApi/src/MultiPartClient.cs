/*
 * Loads a multipart model from JSON, checks it for missing parts, and fetches one product per
 * distinct element reference. Parse must run first, because Validate, GetAllProducts and GetModel
 * all read the model it stores in _multiPart. Validate throws InvalidOperationException at the
 * first missing position, solution, element list or override data it finds. GetAllProducts takes
 * the connector settings and override flags from the first solution of the first position, applies
 * them to every fetched product, and returns the products keyed by reference.
 */
using Meldator.Bim.Common.Models.MultiPartModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Meldator.Bim2.Common.Api.ConfigurationApi;
using Meldator.Bim2.Common.Api.ConfigurationApi.Api.V2;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.SoftwareCommons;
using Newtonsoft.Json;

namespace Meldator.Bim.Common.Api.MultipartApi
{
    public class MultiPartClient : IDisposable
    {
        private readonly AppEnvironment _appEnvironment;
        /// <summary>
        /// Set only by Parse, so it is null until then, and each later Parse call replaces it.
        /// </summary>
        private MultipartModel _multiPart;

        public MultiPartClient(AppEnvironment appEnvironment)
        {
            _appEnvironment = appEnvironment;
        }

        public void Parse(string json)
        {           
            // A JSON literal null leaves the field null, which Validate then rejects; malformed
            // JSON makes Json.NET throw here.
            _multiPart = JsonConvert.DeserializeObject<MultipartModel>(json);
        }

        public void Validate()
        {
            if (_multiPart == null)
            {
                throw new InvalidOperationException("multiPart is null");
            }

            if (_multiPart.Positions == null)
            {
                throw new InvalidOperationException("_multiPart.Positions is null");
            }

            foreach (var position in _multiPart.Positions)
            {
                if (position == null)
                {
                    throw new InvalidOperationException("_multiPart.Positions.Solution not set");
                }

                foreach (var solution in position.Solutions)
                {
                    if (solution == null)
                    {
                        throw new InvalidOperationException("Solution not set");
                    }

                    if (solution.Elements == null)
                    {
                        throw new InvalidOperationException("Solution.Elements is not set");
                    }

                    // An override flag without its data is rejected because GetAllProducts copies
                    // that data onto each product.
                    if (solution.OverrideChainingPoint)
                    {
                        if (solution.ChainingPoint == null)
                        {
                            throw new InvalidOperationException("solution.override_chaining_point is set but solution.chaining_point is not set");
                        }
                    }

                    if (solution.OverrideMeasurementPoint)
                    {
                        if (solution.MeasurementPoints == null)
                        {
                            throw new InvalidOperationException("solution.override_measurement_points is set but solution.measurement_points is not set");
                        }
                    }
                }
            }            
        }

        public async Task<IDictionary<string, Product>> GetAllProducts()
        {
            // The first position must have at least one solution, or First throws
            // InvalidOperationException.
            var position = _multiPart.Positions.First();
            var solution = position.Solutions.First();
            var productKey = solution.ProductKey;
            var calculationStandard = solution.CalculationStandard;

            // One client built from the first solution's product key and calculation standard
            // serves every reference, including those from other positions.
            IConnectorsClient connectorsClient = new ConnectorsClient(_appEnvironment, productKey, calculationStandard);

            // Only the first solution of each position contributes, and each element is flattened
            // together with its accessories; for example, three elements sharing reference A
            // collapse into one group, so A is fetched once.
            var groupedByReference = _multiPart.Positions
                .Select(x => x.Solutions.FirstOrDefault())
                .SelectMany(x => x.Elements)
                .SelectMany(x => (x.Accessories == null) ? new[] {x} : new[] {x}.Concat(x.Accessories))
                .GroupBy(e => e.Reference)
                .AsParallel()
                .Select(async x =>
                {
                    var reference = x.Key;

                    var product = await connectorsClient.GetProduct(reference);

                    // The override flags and values always come from the first position's first
                    // solution, not from the solution the reference came from.
                    if (solution.OverrideChainingPoint)
                    {
                        product.Bim.ChainingPoint = solution.ChainingPoint;
                    }

                    if (solution.OverrideMeasurementPoint)
                    {
                        product.Bim.MeasurementPoints = solution.MeasurementPoints.ToList();
                    }

                    if (solution.OverrideDefaultPoint)
                    {
                        product.Bim.InsertionPoint = position.InsertionPoint;
                        product.Bim.InsertionPoint.AvailablePoints.DefaultPoint = position.InsertionPoint.AvailablePoints.DefaultPoint;
                    }


                    return product;
                });

            // All fetches are awaited together, and a failed fetch rethrows here; ToDictionary
            // throws if two products report the same General.Reference.
            var products = (await Task.WhenAll(groupedByReference))
                .ToDictionary(x => x.General.Reference, x => x);

            return products;
        }

        public MultipartModel GetModel()
        {
            // Returns null if Parse has not run.
            return _multiPart;
        }

        public void Dispose()
        {
            
        }
    }
}
