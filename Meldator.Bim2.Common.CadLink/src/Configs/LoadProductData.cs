/*
 * Carries what is needed to load a product into the plugin host: product, type, reference,
 * insertion-point settings and UI values keyed by string.
 */
using System.Collections.Generic;

namespace Meldator.Bim2.Common.CadLink.Configs
{
    /// <summary>
    /// DTO for <see cref="ICadLink.LoadProduct"/>
    /// </summary>
    public class LoadProductData
    {
        public string Product { get; set; }
        public string Type { get; set; }
        public string Reference { get; set; }
        public InsertionPointConfig InsertionPoint { get; set; }
        public IDictionary<string, object> GuiValues { get; set; }
    }
}
