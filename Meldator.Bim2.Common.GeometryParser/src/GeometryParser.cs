/*
 * Turns a product model into events that a CAD host subscribes to. SetProduct builds one
 * GenerateEvent from the product's general and BIM data, with attributes mapped for the software
 * type stored earlier by SetSoftwareType. It then checks that the product's general attributes
 * contain "supplier" and "brand". If modify is true it raises Modify; otherwise it raises
 * GenerateMultiPart when the product has sub-products, and Generate when it has none. For
 * sub-products, the function given to the constructor is called once per sub-product,
 * concurrently, and the results are bundled with the main event.
 */
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Common.Models.GenericUiModel.Log;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.SoftwareCommons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Meldator.Bim2.Common.Api.AttributeApi.Data;
using Meldator.Bim2.Common.Api.Common;

namespace Meldator.Bim2.Common.GeometryParser
{
    public class GeometryParser
    {
        
        public event Action<GenerateEvent> Generate;
        public event Action<MultiGenerateEvent> GenerateMultiPart;
        public event Action<GenerateEvent> Modify;

        /// <summary>
        /// Called once per sub-product with the sub-product, its ProductKey, the current software
        /// type, the main product's GUI values and true; all returned tasks are awaited together.
        /// </summary>
        private readonly Func<Product, string, SoftwareType, IDictionary<string, object>, bool, Task<GenerateEvent>>
            _getGenerateEventFunc;
        private IDictionary<string, object> SoftwareAttributes;
        /// <summary>
        /// Stays None until SetSoftwareType is called, and SetProduct then throws
        /// UnsupportedSoftwareTypeException when it maps the attributes.
        /// </summary>
        private SoftwareType softwareType = SoftwareType.None;

        /// <summary>
        /// Provides functions for a cad software to update / generate geometry.
        /// </summary>
        /// <param name="getGenerateEventFunc">A function which is called for getting geometries. Pass product model from api.</param>
        public GeometryParser(Func<Product, string, SoftwareType, IDictionary<string, object>, bool, Task<GenerateEvent>> getGenerateEventFunc)
        {
            _getGenerateEventFunc = getGenerateEventFunc;
        }

        /// <summary>
        /// Sets ProductModel to update geometry.
        /// </summary>
        /// <param name="product"></param>
        /// <param name="allRevitVisibilities"></param>
        /// <param name="attributes"></param>
        /// <param name="viewConfiguration"></param>
        /// <param name="modify">Indicates if it's update / modify event or generate event.</param>
        public void SetProduct(
            Product product, 
            List<RevitFeature> allRevitVisibilities,  
            IEnumerable<AttributeSet> attributes, 
            ViewConfiguration viewConfiguration, 
            bool modify = false)
        {
            
            // The event is built before validation, so GetSoftwareAttributes runs first: while
            // softwareType is still None, the unsupported-type exception is thrown before a
            // missing supplier or brand is reported.
            var generateEvent = new GenerateEvent
            {
                General = product.General,
                Bim = product.Bim,
                Attributes = GetSoftwareAttributes(attributes, softwareType),
                Geometry = product.General.Geometry,
                ViewConfiguration = viewConfiguration,
                AllRevitVisibilities = allRevitVisibilities
            };

            // Throws on the first missing key, so no event is raised for such a product.
            ValidateInput(product);

            // modify takes precedence: a product with sub-products still raises only Modify, never
            // GenerateMultiPart.
            if (modify)
            {
                Modify?.Invoke(generateEvent);
            }
            else
            {
                // multi part
                if (product.Products.Count > 0)
                {
                    // Returns once GenerateMultiPart has been raised on a thread-pool thread,
                    // not the caller's.
                    InvokeMultiPart(product, generateEvent);
                }
                else
                {
                    Generate?.Invoke(generateEvent);
                }
            }
        }

        /// <summary>
        /// Task.Run starts the lookups on the thread pool, and Wait blocks the calling thread until
        /// the continuation has finished.
        /// </summary>
        private void InvokeMultiPart(Product product, GenerateEvent generateEvent)
        {
            // If any sub-part lookup fails, x.Result throws inside the continuation, and
            // GenerateMultiPart is then not raised; the wait hands the error to the caller.
            Task.Run((async () => { return await this.InvokeMultiPlacement(product, softwareType, generateEvent); })).ContinueWith(x =>
            {
                var multiGenerateEvent = x.Result;
                GenerateMultiPart?.Invoke(multiGenerateEvent);
            }).Wait();

        }

        /// <summary>
        /// The softwareType parameter shadows the field; InvokeMultiPart passes the field's value
        /// in.
        /// </summary>
        private async Task<MultiGenerateEvent> InvokeMultiPlacement(Product product,
            SoftwareType softwareType,GenerateEvent generateEvent)
        {
            // Select is lazy, and WhenAll enumerates it once, which starts every call before any
            // is awaited. The viewConfiguration passed to SetProduct must have ProductData set,
            // because GuiValues is read here.
            var tasks = product.Products.Select(async x => await _getGenerateEventFunc.Invoke(x, x.ProductKey, softwareType,
                generateEvent.ViewConfiguration.ProductData.GuiValues, true));
            // WhenAll keeps the order of product.Products, so GenerateEvents[i] belongs to the
            // i-th sub-product.
            var generateEvents = await Task.WhenAll(tasks);

            // InsertionPoint and Reference come from the main product, not from the sub-products.
            return new MultiGenerateEvent
            {
                MainPartGenerateEvent = generateEvent,
                GenerateEvents = generateEvents.ToList(),
                InsertionPoint = product.Bim.InsertionPoint,
                Reference = product.General.Reference
            };
        }

        /// <summary>
        /// Must be called before SetProduct; the value is kept for all later calls, including the
        /// sub-part lookups.
        /// </summary>
        public void SetSoftwareType(SoftwareType softwareType)
        {
            this.softwareType = softwareType;
        }

        /// <summary>
        /// Maps list of attributes to cad software own type.
        /// </summary>
        /// <param name="attributes"></param>
        /// <param name="softwareType">An unsupported type throws an UnsupportedSoftwareTypeException.</param>
        /// <returns></returns>
        public static Dictionary<object, object> GetSoftwareAttributes(IEnumerable<AttributeSet> attributes,
            SoftwareType softwareType)
        {
            // Example: Tekla selects GetTeklaAttributes, while None (the field's initial value)
            // falls to default and throws.
            switch (softwareType)
            {
                case SoftwareType.Allplan:
                    return GetAllplanAttributes(attributes);
                case SoftwareType.Tekla:
                    return GetTeklaAttributes(attributes);
                case SoftwareType.Revit:
                    return GetRevitAttributes(attributes);
                default:
                    throw new UnsupportedSoftwareTypeException(softwareType);
            }
        }

        internal static Dictionary<object, object> GetAllplanAttributes(IEnumerable<AttributeSet> attributes)
        {
            // Each Allplan identifier in each set becomes one entry keyed by its Id, with the
            // set's value converted through Unit.mm and the identifier's unit. Sets with a null
            // Allplan list are skipped, and an empty input gives an empty dictionary. An Id that
            // appears twice across sets makes ToDictionary throw ArgumentException.
            return attributes.Where(x => x.Allplan != null)
                .SelectMany(x => x.Allplan.Select(id => (id, (object)x.Value)))
                .ToDictionary(kvp => (object)kvp.id.Id,
                    (kvp) =>
                    {
                        var unitValue = UnitExtensions.ConvertTo(Unit.mm, kvp.id.Unit, kvp.Item2);
                        object value = kvp.id.Type.ToType(unitValue);

                        if (kvp.id.Type.Equals(AttributeType.BOOLEAN))
                        {
                            // Allplan receives booleans as integers: true becomes 1 and false
                            // becomes 0. The cast expects ToType to have returned a bool for
                            // BOOLEAN.
                            return (object)(((bool)value) ? 1 : 0);
                        }

                        return value;
                    });
        }

        internal static Dictionary<object, object> GetTeklaAttributes(IEnumerable<AttributeSet> attributes)
        {
            return attributes.Where(x => x.Tekla != null)
                .SelectMany(x => x.Tekla.Select(id => (id, (object)x.Value)))
                .ToDictionary(kvp => (object)kvp.id,
                    (kvp) =>
                    {
                        var unitValue = UnitExtensions.ConvertTo(Unit.mm, kvp.id.Unit, kvp.Item2);
                        return kvp.id.Type.ToType(unitValue);
                    });
        }

        internal static Dictionary<object, object> GetRevitAttributes(IEnumerable<AttributeSet> attributes)
        {
            // Same mapping as for Tekla, but over the Revit identifiers, and with no
            // boolean-to-integer step.
            return attributes.Where(x => x.Revit != null)
                .SelectMany(x => x.Revit.Select(id => (id, (object)x.Value)))
                .ToDictionary(kvp => (object)kvp.id,
                    (kvp) =>
                    {
                        var unitValue = UnitExtensions.ConvertTo(Unit.mm, kvp.id.Unit, kvp.Item2);
                        return kvp.id.Type.ToType(unitValue);
                    });
        }

        private void ValidateInput(Product product)
        {
            var requiredAttributes = new List<string> { "supplier", "brand" };
            foreach (var requiredAttribute in requiredAttributes)
            {
                // The cast requires General.Attributes to implement IDictionary<string, object>;
                // otherwise it throws InvalidCastException.
                if (!((IDictionary<string, object>)product.General.Attributes).ContainsKey(requiredAttribute))
                {
                    throw new PedroException(requiredAttribute, "product.General.Attributes");
                }
            }
        }
       
    }

    /// <summary>
    /// The message reads, for example, "brand is missing in product.General.Attributes".
    /// </summary>
    public class PedroException : Exception
    {
        public PedroException(string what, string where) :
            base($"{what} is missing in {where}")
        {

        }
    }
}
