/*
 * Plain data for one action of a log function, read from the json keys bim_part, operation and
 * log.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Log
{
    public class LogAction
    {
        [JsonProperty("bim_part")]
        public IEnumerable<string> BimParts { get; set; }

        [JsonProperty("operation")]
        public ActionOperationType Operation { get; set; }

        [JsonProperty("log")]
        public IEnumerable<LogType> LogTypes { get; set; }

    }
}
