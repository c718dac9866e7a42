/*
 * Holds certificate, standards, classification and IFC export strings plus two flags; the flags
 * read false whenever the JSON omits them.
 */
namespace Meldator.Bim2.Common.Api.HitSelectorApi.Data
{
    internal class HitInfo
    {
        public string certificate { get; set; }
        public string standards { get; set; }
        public string OmniClassNumber { get; set; }
        public string OmniClassTitle { get; set; }
        public string IfcExportAs { get; set; }
        public string IfcExportType { get; set; }
        public bool LoadBearing { get; set; }
        public bool IsExternal { get; set; }
    }
}
