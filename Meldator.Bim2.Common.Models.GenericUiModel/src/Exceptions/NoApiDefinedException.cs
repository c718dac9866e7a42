/*
 * Thrown by Ui.Validate when the ui json has no source value.
 */
using System;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Exceptions
{
    public class NoApiDefinedException : Exception
    {
        public NoApiDefinedException() : base("API must be defined, aborting load")
        {
        }
    }
}
