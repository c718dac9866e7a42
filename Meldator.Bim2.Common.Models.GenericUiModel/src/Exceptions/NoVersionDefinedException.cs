using System;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Exceptions
{
    /// <summary>
    /// Occurance when no version is defined in the ui json
    /// </summary>
    public class NoVersionDefinedException : Exception
    {
        /// <summary>
        /// Thrown by Ui.Validate when version is null or empty. This is the first rule checked.
        /// </summary>
        public NoVersionDefinedException() : base("No version defined in json, aborting load")
        {
        }
    }
}
