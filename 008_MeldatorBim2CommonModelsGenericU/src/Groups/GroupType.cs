namespace Meldator.Bim2.Common.Models.GenericUiModel.Groups
{
    using Common.Api.Products;
    using Meldator.Bim2.Common.Models.GenericUiModel.List;
    using Meldator.Bim2.Common.Models.GenericUiModel.common.api;
    using Newtonsoft.Json;
    using SoftwareCommons.Api.Revit;
    using SoftwareCommons.GenericUi.components.generics;
    using Meldator.Bim2.Common.Models.GenericUiModel.json;
    /// <summary>
    /// Group kind; Generic is the default value because it is declared first.
    /// </summary>
    public enum GroupType
    {
        Generic,
        Positioning
    }
}
