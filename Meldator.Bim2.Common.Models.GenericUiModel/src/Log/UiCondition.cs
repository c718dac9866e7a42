/*
 * One key and expected value, checked by LogFunction.IsValid against current UI values.
 */
namespace Meldator.Bim2.Common.Models.GenericUiModel.Log
{
    public class UiCondition
    {
        public string Key { get; set; }
        public object Value { get; set; }
    }
}
