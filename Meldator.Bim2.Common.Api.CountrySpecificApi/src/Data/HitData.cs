/*
 * Holds the descriptive strings and two flags read from a country's "hit" object; with no
 * attributes, Newtonsoft matches JSON keys to property names.
 */
using Meldator.Bim2.Common.Api.CountrySpecificApi.Api;
using Meldator.Bim2.Common.Api.CountrySpecificApi.Exceptions;
using Meldator.Bim2.Common.Api.FileClientBase;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Api.CountrySpecificApi.Data;

public class HitData
{
    public string Certificate { get; set; }
    public string Standards { get; set; }
    public string OmniClassNumber { get; set; }
    public string OmniClassTitle { get; set; }
    public string IfcExportAs { get; set; }
    public string IfcExportType { get; set; }
    public bool LoadBearing { get; set; }
    public bool IsExternal { get; set; }
}
