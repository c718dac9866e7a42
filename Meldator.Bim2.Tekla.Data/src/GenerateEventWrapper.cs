using System.Collections.Generic;
using System.Linq;
using Meldator.Bim2.Common.Api.AttributeApi.Data;
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Common.Models.ProductModel.Bim;
using Meldator.Bim2.Common.Models.ProductModel.General;

namespace Meldator.Bim2.Tekla.Data
{
    /// <summary>
    /// A generate event as the Tekla side keeps it: the Tekla attributes as a list, so that it
    /// survives a JSON round trip.
    /// </summary>
    public class GenerateEventWrapper
    {
        public GenerateEventWrapper()
        {
        }

        public GenerateEventWrapper(GenerateEvent generateEvent)
        {
            Bim = generateEvent.Bim;
            General = generateEvent.General;
            ViewConfiguration = generateEvent.ViewConfiguration;
            AttributesWrapper = (generateEvent.Attributes ?? new Dictionary<object, object>())
                .Where(x => x.Key is TeklaAttribute)
                .Select(x => new AttributeWrapper { Attribute = (TeklaAttribute)x.Key, Value = x.Value })
                .ToList();
        }

        public BimModel Bim { get; set; }

        public List<AttributeWrapper> AttributesWrapper { get; set; } = new List<AttributeWrapper>();

        public GeneralModel General { get; set; }

        public ViewConfiguration ViewConfiguration { get; set; }
    }
}
