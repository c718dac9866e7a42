using Newtonsoft.Json;
using System.Globalization;

namespace Meldator.Bim2.Common.Api.HitSelectorApi.Data
{
    /// <summary>
    /// A positon as returned by HSelector with x, y and z string values. Use these values for correct parsing with InvariantCulture.
    /// </summary>
    internal class Origin
    {
        /// <summary>
        /// Position X to use to calculate in the code
        /// </summary>
        [JsonIgnore]
        public double x
        {
            // Empty or unparsable text yields 0.0 instead of throwing, so a missing coordinate and
            // a real zero look the same.
            get
            {
                if (string.IsNullOrEmpty(xstr))
                {
                    return 0.0;
                }

                // Invariant culture makes '.' the decimal mark on every locale, so "1.5" gives
                // 1.5; with NumberStyles.Any a ',' counts as a thousands separator, so "1,5" gives
                // 15.
                if (double.TryParse(xstr, NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
                {
                    return result;
                }

                return 0.0;
            }
            set
            {
                // Writes through the string so the JSON carries invariant text, e.g. 2.5 becomes
                // "2.5".
                xstr = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Position X as taken directly from HSelector
        /// </summary>
        [JsonProperty("x")]
        public string xstr { get; set; } = string.Empty;

        /// <summary>
        /// Position Y to use to calculate in the code
        /// </summary>
        [JsonIgnore]
        public double y
        {
            // Same parse and fallback rules as x.
            get
            {
                if (string.IsNullOrEmpty(ystr))
                {
                    return 0.0;
                }

                if (double.TryParse(ystr, NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
                {
                    return result;
                }

                return 0.0;
            }
            set
            {
                ystr = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Position Y as taken directly from HSelector
        /// </summary>
        [JsonProperty("y")]
        public string ystr { get; set; } = string.Empty;

        /// <summary>
        /// Position Z to use to calculate in the code
        /// </summary>
        [JsonIgnore]
        public double z
        {
            // Same parse and fallback rules as x.
            get
            {
                if (string.IsNullOrEmpty(zstr))
                {
                    return 0.0;
                }

                if (double.TryParse(zstr, NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
                {
                    return result;
                }

                return 0.0;
            }
            set
            {
                zstr = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Position Z as taken directly from HSelector
        /// </summary>
        [JsonProperty("z")]
        public string zstr { get; set; } = string.Empty;

        /// <summary>
        /// Rotations are plain numbers, not strings, and stay null when absent.
        /// </summary>
        public double? alpha { get; set; }
        public double? beta { get; set; }
        public double? gamma { get; set; }
    }
}
