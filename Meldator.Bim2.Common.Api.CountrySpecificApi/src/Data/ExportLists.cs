/*
 * Groups the two export list definitions read under "export_lists".
 */
namespace Meldator.Bim2.Common.Api.CountrySpecificApi.Data
{
    public class ExportLists
    {
        public ExcelList PartList { get; set; }
        public ExcelList OrderList { get; set; }
    }
}
