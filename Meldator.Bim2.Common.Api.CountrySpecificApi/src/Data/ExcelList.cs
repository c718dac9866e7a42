/*
 * Holds a template string and a name for one export list.
 */
namespace Meldator.Bim2.Common.Api.CountrySpecificApi.Data
{
    public class ExcelList
    {
        public string Template { get; set; }
        public string Name { get; set; }
    }
}
