/*
 * Names the two kinds of group: Generic and Positioning.
 */
namespace Meldator.Bim2.Common.Models.GenericUiModel.Groups
{
    using Meldator.Bim2.Common.Models.GenericUiModel.common.api;
    using Newtonsoft.Json;
    public enum GroupType
    {
        Generic,
        Positioning
    }
}
