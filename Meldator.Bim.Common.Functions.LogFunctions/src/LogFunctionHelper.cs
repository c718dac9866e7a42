/*
 * Applies configured log functions to a product by adding or removing bim part strings in its Low,
 * Medium and High log lists. Evaluate runs the actions of each function whose IsValid check passes
 * for the given GUI values and the active software, changing the product's lists in place.
 * GetAllActions ignores validity and instead rebuilds each function's Revit feature from its Add
 * actions. Both methods read the function list and software type given to the constructor.
 */
using System;
using System.Collections.Generic;
using Meldator.Bim2.Common.Models.GenericUiModel.Log;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.SoftwareCommons;

namespace Meldator.Bim.Common.Functions.LogFunctions
{
    public class LogFunctionHelper : IDisposable
    {
        private readonly IEnumerable<LogFunction> _functions;
        private readonly SoftwareType _softwareType;

        public LogFunctionHelper(IEnumerable<LogFunction> logFunctions, SoftwareType activeSoftware)
        {
            _functions = logFunctions;
            _softwareType = activeSoftware;
            // The fields are set before this check, but a null list still throws, so no usable
            // helper is ever built from it.
            if (logFunctions == null)
            { 
                throw new ArgumentNullException("logFunctions", "logFunctions must not be null");
            }
        }

        public Product Evaluate(Product product, IDictionary<string, object> guiValues)
        {
            if (product == null)
            {
                throw new ArgumentNullException("product", "product must not be null");
            }

            // A product without Bim cannot reach its logs, so it is rejected here and is not
            // passed on as a no-op.
            if (product.Bim == null)
            {
                throw new ArgumentNullException("product", "product must not be null");
            }

            if (guiValues == null)
            {
                throw new ArgumentNullException("guiValues", "guiValues must not be null");
            }

            // Functions and their actions run in enumeration order, so later actions see earlier
            // changes: an Add then a Remove of the same part leaves it absent.
            foreach (var logFunction in _functions)
            {
                if (!logFunction.IsValid(guiValues, _softwareType))
                {
                    continue;
                }

                foreach (LogAction action in logFunction.Actions)
                {
                    product = ExecuteLogAction(action, product);
                }
            }

            return product;
        }

        public List<RevitFeature> GetAllActions(Product product, IDictionary<string, object> guiValues)
        {
            if (product == null)
            {
                throw new ArgumentNullException("product", "product must not be null");
            }

            if (guiValues == null)
            {
                throw new ArgumentNullException("guiValues", "guiValues must not be null");
            }

            var res = new List<RevitFeature>();
            foreach (var logFunction in _functions)
            {
                // Clearing first keeps repeated calls from piling up parts; this mutates the Revit
                // object held by each function.
                logFunction.Revit.ConnectedBimParts.Clear();
                foreach (LogAction action in logFunction.Actions)
                {
                    if (ActionOperationType.Add.Equals(action.Operation))
                    {
                        // AddRange does not check for duplicates, so a part named by two Add
                        // actions appears twice.
                        logFunction.Revit.ConnectedBimParts.AddRange(action.BimParts);
                    }
                }

                res.Add(logFunction.Revit);
            }

            return res;
        }

        private List<string> GetLog(LogType logType, Product product)
        {
            switch (logType)
            {
                case LogType.Low:
                    return product.Bim.Log.Low;
                case LogType.Medium:
                    return product.Bim.Log.Medium;
                case LogType.High:
                    return product.Bim.Log.High;
                default:
                    // An unknown log type throws and stops the rest of the Evaluate run.
                    throw new ArgumentException(string.Format("{0} is not found", logType));
            }
        }

        private Product ExecuteLogAction(LogAction action, Product product)
        {
            // A product without a log makes every action a no-op.
            if (product.Bim.Log == null)
            {
                return product;
            }

            foreach (LogType logType in action.LogTypes)
            {
                List<string> log = GetLog(logType, product);
                foreach (string bimPart in action.BimParts)
                {
                    // The Contains check keeps each part at most once per list.
                    if (ActionOperationType.Add.Equals(action.Operation) && !log.Contains(bimPart))
                    {
                        log.Add(bimPart);
                    }

                    if (ActionOperationType.Remove.Equals(action.Operation) && log.Contains(bimPart))
                    {
                        log.Remove(bimPart);
                    }
                }
            }

            return product;
        }

        public void Dispose()
        {
            // nothing to dispose
        }
    }
}
