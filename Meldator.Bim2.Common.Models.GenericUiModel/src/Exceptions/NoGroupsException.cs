/*
 * Thrown by Ui.Validate when Groups is null; an empty list passes.
 */
using System;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Exceptions
{
    public class NoGroupsException : Exception
    {
        public NoGroupsException() : base("No groups defined in json, aborting load")
        {
        }
    }
}
