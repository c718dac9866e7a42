/*
 * Holds the update notes for one CAD product: a keyed set of titles and a keyed set of
 * bullet-point lists, filled by Json.NET.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Meldator.Bim2.Common.Api.UpdateApi.Models
{
    public class CadSoftwareUpdate
    {
        public IDictionary<string, string> Title { get; set; }

        /// <summary>
        /// Each key maps to its own list of bullet lines.
        /// </summary>
        [JsonProperty("bullet_points")]
        public IDictionary<string, IEnumerable<string>> BulletPoints { get; set; }
    }
}
