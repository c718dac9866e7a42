namespace Meldator.Bim2.Common.Models.GenericUiModel.common.api
{
    /// <summary>
    /// contains the ENUM for possible source of any GenericUI components
    /// </summary>
    public enum Source
    {
        /// <summary>
        /// First member, so it is the default value of any Source field that was never assigned.
        /// </summary>
        NOT_LOADED,
        /// <summary>
        /// The default UI state
        /// </summary>
        NOT_SET,
        /// <summary>
        /// Data input made by a user, another component or an external process
        /// </summary>
        USERINPUT,
        /// <summary>
        /// Some data coming from a source translation
        /// </summary>
        TRANSLATION,
        /// <summary>
        /// Some cad source
        /// </summary>
        CAD,
        /// <summary>
        /// Kept in declaration order because the underlying numbers shift if members are inserted
        /// or reordered.
        /// </summary>
        SELECTORV2,
        /// <summary>
        /// Some data coming from ticking the checkbox selector in the Three component
        /// </summary>
        HITSELECTOR,
        /// <summary>
        /// Some data coming from ticking the multipart selector in the Three component
        /// </summary>
        MULTIPARTSELECTOR,
        /// <summary>
        /// Some data coming from a json directly, without awaiting load from translators
        /// </summary>
        json
    }
}
