namespace Meldator.Bim2.Common.Models.GenericUiModel.components
{
    /// <summary>
    /// PICTURE is the default value because it is declared first.
    /// </summary>
    public enum RadioButtonType
    {
        /// <summary>
        /// Needs an url as value.
        /// It will display the picture at that url
        /// </summary>
        PICTURE,
        /// <summary>
        /// Generic radio buttons with description
        /// </summary>
        NORMAL,
        /// <summary>
        /// Radio buttons shown as tiles
        /// </summary>
        TILE
    }
}
