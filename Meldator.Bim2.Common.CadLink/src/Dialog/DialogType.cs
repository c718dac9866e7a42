namespace Meldator.Bim2.Common.CadLink.Dialog
{
    /// <summary>
    /// Dictated styling for an internal dialog window
    /// </summary>
    public enum DialogType
    {
        /// <summary>
        /// These carry implicit values 0 to 5 in listed order. Inserting a member shifts the ones
        /// after it.
        /// </summary>
        INFO, WARNING, ERROR, FATAL, SUCCESS, BLOCKING
    }
}
