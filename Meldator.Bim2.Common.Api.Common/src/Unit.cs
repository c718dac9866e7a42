/*
 * Lists the measurement units, each with a UnitAttribute giving a conversion rate and accepted
 * names, which ConvertTo and FromString read.
 */
using System.ComponentModel;

namespace Meldator.Bim2.Common.Api.Common
{
    public enum Unit
    {
        /// <summary>
        /// This member has no UnitAttribute, so FromString never returns it.
        /// </summary>
        NOT_LOADED = -1,
        
        /// <summary>
        /// Zero is default(Unit), so FromString yields NOT_SET for empty text or when no name
        /// matches, and ConvertTo returns values unchanged.
        /// </summary>
        [Unit(1, "NOT_SET")]
        NOT_SET = 0,

        /// <summary>
        /// Length rates count units per meter; ConvertTo divides by the source rate and multiplies
        /// by the target, e.g. 3 ft is 3 / 3.28084 * 1 ≈ 0.914 m.
        /// </summary>
        [Unit(1e9, "nm", "nanometer"), Description("nm")]
        nm = 1,
        [Unit(1e6, "um", "micrometer"), Description("um")]
        um = 2,
        [Unit(1000, "mm", "milimeter"), Description("mm")]
        mm = 3,
        [Unit(100, "cm", "centimeter"), Description("cm")]
        cm = 4,
        [Unit(10, "dm", "decimeter"), Description("dm")]
        dm = 5,
        [Unit(1, "m", "meter"), Description("m")]
        m = 6,
        [Unit(0.001, "km", "kilometer"), Description("km")]
        km = 7,
        [Unit(3.28084, "ft", "feet"), Description("ft")]
        feet = 8,
        [Unit(39.3701, "in", "inch"), Description("in")]
        inch = 9,
        [Unit(1.09361, "yd", "yard"), Description("yd")]
        yard = 10,
        [Unit(0.000621371, "mi", "mile"), Description("mi")]
        mile = 11,

        /// <summary>
        /// FromString matches "deg" or "degree", not the "°" Description.
        /// </summary>
        [Unit(1, "deg", "degree"), Description("°")]
        degree = 12,

        [Unit(1, "kN"), Description("kN")]
        kN = 13,
        [Unit(1, "kNm"), Description("kNm")]
        kN_ma = 14,
        [Unit(0.001, "N.m"), Description("N.m")]
        N_m = 15,
        [Unit(0.001, "N/m"), Description("N/m")]
        N_ma = 16,
        [Unit(1, "kN.m/lm"), Description("kN.m/lm")]
        kN_m_lm = 17,
        [Unit(1, "kNm/m"), Description("kNm/m")]
        kN_m_m = 18,
        [Unit(1, "kN/m"), Description("kN/m")]
        kN_m = 19,
        [Unit(0.001, "N.m/lm"), Description("N.m/lm")]
        N_m_lm = 20,
        [Unit(0.001, "N.m/m"), Description("N.m/m")]
        N_m_m = 21,
        [Unit(0.001, "N"), Description("N")]
        N = 22,
        [Unit(1, "kN/lm"), Description("kN/lm")]
        kN_lm = 23,
        [Unit(0.001, "N/lm"), Description("N/lm")]
        N_lm = 24,
    }
}
