using Meldator.Bim2.Common.Api.AttributeApi.Data;

namespace Meldator.Bim2.Tekla.Data
{
    /// <summary>
    /// A Tekla attribute of the product and its value.
    /// </summary>
    public class AttributeWrapper
    {
        public TeklaAttribute Attribute { get; set; }

        public object Value { get; set; }
    }
}
