/*
 * Adds only a Source string, filled from the JSON source key by name.
 */
namespace Meldator.Bim2.Common.Models.GenericUiModel.components
{
    public class Picture : BaseComponent
    {
        public string Source { get; set; }
    }
}
