using System.Globalization;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Api.HitSelectorApi.Data
{
    internal class Shape
    {
        /// <summary>
        /// Position X to use to calculate in the code
        /// </summary>
        [JsonIgnore]
        public double x
        {
            get
            {
                if (string.IsNullOrEmpty(xstr))
                {
                    return 0.0;
                }

                if (double.TryParse(xstr, NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
                {
                    return result;
                }

                return 0.0;
            }
            set
            {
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
        /// Position D to use to calculate in the code
        /// </summary>
        [JsonIgnore]
        public double d
        {
            get
            {
                if (string.IsNullOrEmpty(dstr))
                {
                    return 0.0;
                }

                if (double.TryParse(dstr, NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
                {
                    return result;
                }

                return 0.0;
            }
            set
            {
                dstr = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Position D as taken directly from HSelector
        /// </summary>
        [JsonProperty("d")]
        public string dstr { get; set; } = string.Empty;

        /// <summary>
        /// Position R to use to calculate in the code
        /// </summary>
        [JsonIgnore]
        public double r
        {
            get
            {
                if (string.IsNullOrEmpty(rstr))
                {
                    return 0.0;
                }

                if (double.TryParse(rstr, NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
                {
                    return result;
                }

                return 0.0;
            }
            set
            {
                rstr = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Position R as taken directly from HSelector
        /// </summary>
        [JsonProperty("r")]
        public string rstr { get; set; } = string.Empty;

        public Shape() { }

        public Shape(Shape shape)
        {
            x = shape.x;
            y = shape.y;
            z = shape.z;
            d = shape.d;
            r = shape.r;
        }

        public Shape[] CreateArray(Shape[] shapearray)
        {
            if (shapearray == null)
            {
                return null;
            }
            var array = new Shape[shapearray.Length];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = new Shape(shapearray[i]);
            }
            return array;
        }
    }
}
