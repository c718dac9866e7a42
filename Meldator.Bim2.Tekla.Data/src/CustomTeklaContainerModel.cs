using Meldator.Bim2.Common.CadLink;
using Newtonsoft.Json;
using PropertyChanged;

namespace Meldator.Bim2.Tekla.Data
{
    /// <summary>
    /// How the panel's product is picked and the Tekla properties its parts and assembly get.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class CustomTeklaContainerModel
    {
        [JsonIgnore]
        public ICadLink CadLink { get; set; }

        public InsertionMode InsertionMode { get; set; } = InsertionMode.SinglePoint;

        public string Name { get; set; } = string.Empty;

        public string Material { get; set; } = string.Empty;

        /// <summary>
        /// The class of the parts; -1 when none is given.
        /// </summary>
        public int Class { get; set; } = -1;

        public string PartPrefix { get; set; } = string.Empty;

        public int PartNumber { get; set; }

        public string AssemblyPrefix { get; set; } = string.Empty;

        public int AssemblyNumber { get; set; }
    }

    /// <summary>
    /// How a product is placed: one picked point, one or two picked points, or points on a picked part
    /// whose assembly the product joins.
    /// </summary>
    public enum InsertionMode
    {
        SinglePoint,
        SinglePointTwo,
        SnapToElement
    }
}
