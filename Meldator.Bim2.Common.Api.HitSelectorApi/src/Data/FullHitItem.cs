/*
 * Mirrors the product JSON that HitSelectorClient.GetProduct deserializes with Json.NET before
 * HitItemConverter turns it into a Product. Most measures appear twice, as a double and as a *_mm
 * number, and no code here keeps the pair in step. Properties the JSON omits keep their
 * initializers, so the covers and width read 0 while height and thickness read null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Meldator.Bim2.Common.Api.HitSelectorApi.Data
{
    internal class FullHitItem
    {
        public Dictionary<string, object> hierarchy { get; set; }
        public Dictionary<string, object> product { get; set; }
        public double? concrete_cover { get; set; } = 0.0;
        public int? concrete_cover_mm { get; set; } = 0;
        public double? concrete_cover_bottom { get; set; } = 0.0;
        public int? concrete_cover_bottom_mm { get; set; } = 0;
        public double? height { get; set; } = null;
        public int? height_mm { get; set; } = null;
        public double? thickness { get; set; } = null;
        public int? thickness_mm { get; set; } = null;
        public double? wall_thickness { get; set; } = 0.0;
        /// <summary>
        /// Unlike the other *_mm properties, this one is a double.
        /// </summary>
        public double? wall_thickness_mm { get; set; } = 0.0;
        public double width { get; set; } = 0.0;
        public int width_mm { get; set; } = 0;
        /// <summary>
        /// length and length_mm have no initializer, so a missing value reads 0.
        /// </summary>
        public double length { get; set; }
        public int length_mm { get; set; }
        public string supplier { get; set; }
        public string brand { get; set; }
        public string reference { get; set; }
        public string type { get; set; }
        public string thread_size { get; set; }
        public Dictionary<string, Dictionary<string, double>> envelope { get; set; }
        public RebarBase top_rebars { get; set; }
        public RebarBase bottom_rebars { get; set; }
        public RebarBase rebar_shear_positive { get; set; }
        public RebarBase rebar_shear_negative { get; set; }
        public RebarBase stirrup_rebars { get; set; }
        public GenericObject[] generic_objects { get; set; }
        public RebarBase[] mounting_rebars { get; set; }
        public Csbs csbs { get; set; }
        public IDictionary<string, string> materials { get; set; }
        public string typegroup_description { get; set; }
    }
}
