/*
 * Describes a plugin release read from JSON: its version, optional notes per CAD product, and two
 * date strings. IsMandatory and IsValid compare a given moment against those dates. A missing or
 * empty date counts as already reached.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace Meldator.Bim2.Common.Api.UpdateApi.Models
{
    public class PluginUpdate
    {
        [JsonProperty("mandatory_from")]
        public string MandatoryFromStr { get; set; }

        [JsonProperty("start_time")]
        public string StartTimeStr { get; set; }

        public string Version { get; set; }

        public CadSoftwareUpdate Allplan { get; set; }

        public CadSoftwareUpdate Revit { get; set; }

        public CadSoftwareUpdate Tekla { get; set; }

        /// <summary>
        /// Accepts only the exact yyyy-MM-dd form and throws FormatException on any other text. The
        /// result is midnight of that day.
        /// </summary>
        DateTime ToDate(string str) => DateTime.ParseExact(str, "yyyy-MM-dd", CultureInfo.InvariantCulture);

        public bool IsMandatory(DateTime other)
        {
            if(string.IsNullOrEmpty(MandatoryFromStr))
            {
                // With no mandatory date, the update is mandatory at once.
                return true;
            }

            // The check is inclusive: any time on the stated day counts, because the parsed value
            // is that day's midnight.
            return other >= ToDate(MandatoryFromStr);
        }

        public bool IsValid(DateTime other)
        {
            if (string.IsNullOrEmpty(StartTimeStr))
            {
                return true;
            }

            return other >= ToDate(StartTimeStr);
        }
    }
}
