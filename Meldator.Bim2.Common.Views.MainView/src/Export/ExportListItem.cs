using Meldator.Bim2.Common.Api.CountrySpecificApi.Data;
using Meldator.Bim2.Common.Views.MainView.Export;

namespace Meldator.Bim2.Common.Views.MainView.Main
{
    /// <summary>
    /// One list offered for export: its name and template, and whether it is an order or part list.
    /// </summary>
    public class ExportListItem
    {
        public ExportListItem(ExcelList list, ExportType exportType)
        {
            Name = list.Name;
            Template = list.Template;
            ExportType = exportType;
        }

        public string Name { get; }

        public string Template { get; }

        public ExportType ExportType { get; }
    }
}
