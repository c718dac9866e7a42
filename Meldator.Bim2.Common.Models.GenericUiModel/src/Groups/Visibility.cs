/*
 * Plain data naming a row key, with a Value and Term that default to null.
 */
namespace Meldator.Bim2.Common.Models.GenericUiModel.Groups
{
    public class Visibility
    {
        public string Key { get; set; }
        public object Value { get; set; } = null;
        public string Term { get; set; } = null;
    }
}
