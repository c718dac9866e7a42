/*
 * Root JSON model of a multipart design, holding its design name, user name and positions.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

namespace Meldator.Bim.Common.Models.MultiPartModel
{
    public class MultipartModel
    {
        [JsonProperty("design_name")]
        public string DesignName { get; set; }

        [JsonProperty("user_name")]
        public string Username { get; set; }


        /// <summary>
        /// Stays null unless the JSON supplies positions.
        /// </summary>
        [JsonProperty("positions")]
        public IEnumerable<Position> Positions { get; set; } = null;
    }
}
