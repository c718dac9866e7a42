using System.Collections.Generic;
using Meldator.Bim2.Common.Api.ConfigurationApi;

namespace Meldator.Bim2.Common.Api.HitSelectorApi.Connectors
{
    /// <summary>
    /// The selected options of a HIT selector request, sent as a JSON body
    /// </summary>
    public class HitItemPayload : OptionsPayload
    {
        public HitItemPayload(IDictionary<string, object> options) : base(options)
        {
        }
    }
}
