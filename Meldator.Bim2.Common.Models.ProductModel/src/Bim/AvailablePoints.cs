using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using PropertyChanged;

namespace Meldator.Bim2.Common.Models.ProductModel.Bim
{
    /// <summary>
    /// Available points inside the bim model
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public sealed class AvailablePoints
    {
        /// <summary>
        /// Gets if the insertion point Z is Max
        /// </summary>
        public bool IsMax { get; set; } = false;
        
        /// <summary>
        /// Gets if the insertion point Z is Middle
        /// </summary>
        public bool IsMid { get; set; } = false;
        
        /// <summary>
        /// Gets if the insertion point Z is Min
        /// </summary>
        public bool IsMin { get; set; } = false;

        /// <summary>
        /// Gets or sets the minimum level
        /// </summary>
        [JsonProperty("z_min")]
        public YLevel Min { get; set; } = new YLevel();

        /// <summary>
        /// Gets or sets the middle level
        /// </summary>
        [JsonProperty("z_mid")]
        public YLevel Mid { get; set; } = new YLevel();

        /// <summary>
        /// Gets or sets the maximum level
        /// </summary>
        [JsonProperty("z_max")]
        public YLevel Max { get; set; } = new YLevel();

        /// <summary>
        /// Gets or sets the default point
        /// </summary>
        [JsonProperty("default_point")]
        public IEnumerable<string> DefaultPoint { get; set; } = null;

        /// <summary>
        /// Clears all the levels
        /// </summary>
        public void Clear()
        {
            // Only the x flags are reset; IsMin, IsMid, IsMax and DefaultPoint keep their values.
            Min.Clear();
            Mid.Clear();
            Max.Clear();
        }

        /// <summary>
        /// Gets the levels suffixes
        /// </summary>
        /// <returns>the levels</returns>
        public IEnumerable<string> GetLevels()
        {
            // Min wins over Mid, and Mid over Max, when several flags are set; with none set the
            // list is empty. Example: IsMid with Mid.Min.Max set gives {"z_mid", "y_min",
            // "x_max"}.
            if (IsMin)
                return new List<string>() { "z_min", GetLevelNames(Min).Item1, GetLevelNames(Min).Item2 };
            else if (IsMid)
                return new List<string>() { "z_mid", GetLevelNames(Mid).Item1, GetLevelNames(Mid).Item2 };
            else if (IsMax)
                return new List<string>() { "z_max", GetLevelNames(Max).Item1, GetLevelNames(Max).Item2 };
            else return new List<string>();
        }

        /// <summary>
        /// 0, 1 and 2 map to min, mid and max; any other value, such as -1 from an unset XLevel,
        /// gives an empty string. Example: (1, "y") gives "y_mid".
        /// </summary>
        internal static string BuildLevelName(int lvl, string prefix)
        {
            if (lvl == 0)
                return $"{prefix}_min";
            else if (lvl == 1)
                return $"{prefix}_mid";
            else if (lvl == 2)
                return $"{prefix}_max";
            else return "";
        }

        
        /// <summary>
        /// Y level
        /// </summary>
        public class YLevel
        {
            /// <summary>
            /// Gets or sets the minimum y level
            /// </summary>
            [JsonProperty("y_min")]
            public XLevel Min { get; set; } = new XLevel();
            
            /// <summary>
            /// Gets or sets the middle y level
            /// </summary>
            [JsonProperty("y_mid")]
            public XLevel Mid { get; set; } = new XLevel();
            
            /// <summary>
            /// Gets or sets the maximum y level
            /// </summary>
            [JsonProperty("y_max")]
            public XLevel Max { get; set; } = new XLevel();

            /// <summary>
            /// Clears the this instance
            /// </summary>
            public void Clear()
            {
                Min.Clear();
                Mid.Clear();
                Max.Clear();
            }

            /// <summary>
            /// Gets the selected y level
            /// </summary>
            public int Level
            {
                get
                {
                    // The first y sub-level with any x flag set wins.
                    if (Min.Level != -1)
                        return 0;
                    if (Mid.Level != -1)
                        return 1;
                    if (Max.Level != -1)
                        return 2;

                    //default
                    return 2;
                }
            }

            /// <summary>
            /// X level
            /// </summary>
            [AddINotifyPropertyChangedInterface]
            public sealed class XLevel
            {
                /// <summary>
                /// Gets or sets the x minimum level
                /// </summary>
                [JsonProperty("x_min")]
                public bool Min { get; set; } = false;
                
                /// <summary>
                /// Gets or sets the x middle level
                /// </summary>
                [JsonProperty("x_mid")]
                public bool Mid { get; set; } = false;

                /// <summary>
                /// Gets or sets the x maximum level
                /// </summary>
                [JsonProperty("x_max")]
                public bool Max { get; set; } = false;

                /// <summary>
                /// Clears the component
                /// </summary>
                public void Clear()
                {
                    Min = false;
                    Mid = false;
                    Max = false;
                }

                /// <summary>
                /// Gets the selected x level, -1 if none
                /// </summary>
                public int Level
                {
                    get
                    {
                        // Min is checked before Mid and Max, so with several flags set the lowest
                        // wins.
                        if (Min)
                            return 0;
                        if (Mid)
                            return 1;
                        if (Max)
                            return 2;
                        return -1;
                    }
                }

            }
        }

        /// <summary>
        /// The x name always comes from the same y sub-level that Level picked.
        /// </summary>
        internal static (string, string) GetLevelNames(YLevel ylevel)
        {
            var iylevel = ylevel.Level;
            if (iylevel == 0)
            {
                return (BuildLevelName(iylevel, "y"), BuildLevelName(ylevel.Min.Level, "x"));
            }
            else if (iylevel == 1)
            {
                return (BuildLevelName(iylevel, "y"), BuildLevelName(ylevel.Mid.Level, "x"));
            }
            else if (iylevel == 2)
            {
                return (BuildLevelName(iylevel, "y"), BuildLevelName(ylevel.Max.Level, "x"));
            }
            return ("", "");
        }
    }
}
