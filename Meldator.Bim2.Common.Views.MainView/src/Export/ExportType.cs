/*
 * Distinguishes two export kinds: order lists and part lists.
 */
namespace Meldator.Bim2.Common.Views.MainView.Export
{
    public enum ExportType
    {
        ORDER_LIST,
        PART_LIST
    }
}
